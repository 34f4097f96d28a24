/*
 * Runs the background thread that watches the wrapper's index server session. Each cycle does one
 * of three things: it skips the check if SetOmitFlag was called since the last cycle; in
 * background-login mode it retries Login while there is no connection; otherwise it asks
 * CheckTicket. A failed check clears the wrapper's connection fields. The thread then waits for
 * the polling interval, wakes early on RetryConnect and leaves on Shutdown, which waits two
 * seconds for m_finishEvent before aborting the thread.
 */
using System;
using System.Threading;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS {
	public partial class ELOIXWrapper : IELOIXWrapper, IDisposable, IELOHasIxInterface {

		#region ELOIXPoller class
		internal partial class ELOIXPoller {
			private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

			private void pollerThreadMain() {
				try {
					while(true)	{
						bool running = false;
						long sleepTime = m_pollingInterval;

						// Reads and resets the flag in one step, so a SetOmitFlag call that
						// arrives meanwhile is kept for the next cycle rather than lost.
						int omit = Interlocked.Exchange(ref m_omitEvent, 0);
						if (omit == 1)
							running = true;
						else {
							if (m_ixWrapper.m_backgroundLogin && m_ixWrapper.m_connection == null) {
								// erweiterte Behandlung für Anmeldung bei Login == null
								// versuchen erneut anzumelden, wenn es z.B. beim ersten
								// Anmelden nicht geklappt hat!
								try {
									if(log.IsInfoEnabled) log.InfoFormat("Background login mode calling IXWrapper::Login()");
									m_ixWrapper.Login();
									running = true;
								} catch(Exception ex) {
									if(log.IsErrorEnabled) {
										log.ErrorFormat("Background login failed");
										log.ErrorFormat(ex.ToString());
									}
								}
							} else
								running = m_ixWrapper.CheckTicket();
						}

						// wenn Anmelden nicht erfolgreich war, die session am ELO wrapper löschen!
						if (!running && m_ixWrapper.m_connection != null) {
							// The three session fields are cleared together under the wrapper's
							// lock.
							lock(m_ixWrapper) {
								m_ixWrapper.m_eloix = null;
								m_ixWrapper.m_connection = null;
								m_ixWrapper.m_connFactory = null;
								// Without background login the thread drops its own poller
								// reference and ends. With it, the loop goes on and the next cycle
								// retries Login, since the connection is now null.
								if(!m_ixWrapper.m_backgroundLogin) {
									m_ixWrapper.m_poller = null;
									break;
								} else
									m_ixWrapper.executeEvent("Disconnected");
							}
						}

						// Index 1 is m_shutdownEvent; a timeout or m_retryEvent starts the next
						// cycle.
						if(WaitHandle.WaitAny(new WaitHandle[] {m_retryEvent, m_shutdownEvent}, (int)sleepTime, false) == 1)
							break;
					}
					if(log.IsDebugEnabled) log.DebugFormat("ELOIXPoller::run() shutting down safely");
				} catch(System.Exception ex) {
					try {
						if(log.IsErrorEnabled)
							log.Error("Error while executing ELOIXPoller::run(): ", ex);
					} catch (System.Exception) {
						// errors while logging errors while executing thread need not be handled
					}
				}
				// just in case..
				try {
					// Set on every way out, so the wait in Shutdown returns as soon as the thread
					// has ended.
					m_finishEvent.Set();
				} catch (System.Exception) {
					// errors while setting finish event need not be handled
				}
			}

			public void RetryConnect() {
				m_retryEvent.Set();
			}

			[global::System.Security.Permissions.SecurityPermissionAttribute(global::System.Security.Permissions.SecurityAction.Demand , ControlThread = true)]
			public void Shutdown() {
				m_shutdownEvent.Set();
					
				if(!m_finishEvent.WaitOne(2000)) {
					if (m_pollerThread != null) {
						try {
							m_pollerThread.Abort();
						} catch (System.Exception) {
						}
					}
				}
			}
			public void SetOmitFlag() {
				string thisMethod = "ELOIXWrapper::ELOIXPoller::setOmitFlag()";
				if(log.IsDebugEnabled) log.DebugFormat("{0} entering", thisMethod);
				Interlocked.Exchange(ref m_omitEvent, 1);
				if(log.IsDebugEnabled) log.DebugFormat("{0} leaving", thisMethod);
			}
		}
		#endregion
	}
}
