using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EloixClient.IndexServer;
using log4net;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;
using Belveza.Security;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS {
	/// <summary>
	/// Class ELOIXWrapper.
	/// Implements the <see cref="System.IDisposable" />
	/// Implements the <see cref="Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOIXWrapper" />
	/// Implements the <see cref="Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOHasIxInterface" />
	/// </summary>
	/// <seealso cref="System.IDisposable" />
	/// <seealso cref="Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOIXWrapper" />
	/// <seealso cref="Belveza.Runtime.Wrappers.ELOIndexServerBS.IELOHasIxInterface" />
	public partial class ELOIXWrapper : IELOIXWrapper, IDisposable, IELOHasIxInterface {
		#region IELOIXWrapper implementation
		/// <summary>
		/// Transports the object.
		/// </summary>
		/// <param name="objectId">The object id.</param>
		/// <param name="targetWrapper">The target wrapper.</param>
		/// <param name="einfoDst">The einfo DST.</param>
		/// <param name="targetExists">if set to <c>true</c> [target exists].</param>
		/// <param name="parentId">The parent id.</param>
		/// <param name="ctx">The context.</param>
		/// <returns>ELOTransportObjectResult.</returns>
		public ELOTransportObjectResult TransportObject(string objectId, ELOIXWrapper targetWrapper, EditInfo einfoDst = null, bool targetExists = false, string parentId = null, ELOTransportContext ctx = null) {
			if (ctx == null) {
				ctx = new ELOTransportContext(this, targetWrapper);
			}
			ELOTransportObjectResult resTransport = new ELOTransportObjectResult();
			EditInfoZ _ez = new EditInfoZ(EditInfoC.mbSordDoc.bset, new SordZ(EditInfoC.mbSordDoc.sordZ.bset | 2097152L));
			try {
				resTransport.SourceObjectID = objectId;
				IXConnIXServicePortIF_2 eloix = this.IndexServer;
				IXConnIXServicePortIF_2 dest = targetWrapper.IndexServer;
				string version = null;
				bool intermediateSave = false;
				bool versioned = false;
				if (ctx != null && ctx.AllVersions) { versioned = true; }
				if (versioned) { version = "-1"; }
				EditInfoZ _ezChkOut = new EditInfoZ(EditInfoC.mbSordDoc.bset, new SordZ(EditInfoC.mbSordDoc.sordZ.bset | 576460752303423488L));
				EditInfo einfo = eloix.checkoutDoc(objectId, version, _ezChkOut, LockC.NO);
				Sord srcSord = einfo.sord;
				bool isDoc = einfo.sord.type >= SordC.LBT_DOCUMENT;
				ELODocMask mdSrc = this.MaskCache[srcSord.mask.ToString()];
				ELODocMask mdMapped = mdSrc;
				ELODocMask mdDst = null;
				// check for mask translations
				if (ctx.MaskTranslations != null && ctx.MaskTranslations.Count > 0) {
					if (ctx.MaskTranslations.ContainsKey(mdSrc.GUID) || ctx.MaskTranslations.ContainsKey(mdSrc.Name)) {
						if (ctx.MaskTranslations.ContainsKey(mdSrc.GUID)) {
							mdMapped = targetWrapper.MaskCache[ctx.MaskTranslations[mdSrc.GUID]];
						} else {
							mdMapped = targetWrapper.MaskCache[ctx.MaskTranslations[mdSrc.Name]];
						}
					} else if (ctx.MaskTranslations.ContainsKey("*")) {
						mdMapped = targetWrapper.MaskCache[ctx.MaskTranslations["*"]];
					}
					try {
						// check if mapped mask exists on target
						mdDst = targetWrapper.MaskCache[mdMapped.Name];
					} catch (Exception) {
						if (ctx.TransportMasks) {
							// if not transport mask to target
							this.TransportMask(mdMapped.Number.ToString(), targetWrapper);
							mdDst = targetWrapper.MaskCache[mdMapped.Name];
						}
					} // try get dstmask
				} else {
					try {
						// check if source mask exists on target
						mdDst = targetWrapper.MaskCache[mdMapped.Name];
					} catch (Exception) {
						if (ctx.TransportMasks) {
							// if not transport mask to target
							this.TransportMask(mdMapped.Number.ToString(), targetWrapper);
							mdDst = targetWrapper.MaskCache[mdMapped.Name];
						}
					}
				} // if has mask translations
				if (einfoDst == null) {
					if (string.IsNullOrEmpty(parentId)) { parentId = "0"; }
					// check if dest object already exists
					try {
						if (isDoc) {
							einfoDst = dest.checkoutDoc(einfo.sord.guid, version, _ezChkOut, LockC.YES);
						} else {
							einfoDst = dest.checkoutSord(einfo.sord.guid, EditInfoC.mbSord, LockC.YES);
						}
						targetExists = true;
					} catch (Exception) {
						// not yet exists ...
						if (isDoc) {
							einfoDst = dest.createDoc(parentId, mdDst.Name, null, _ezChkOut);
						} else {
							einfoDst = dest.createSord(parentId, mdDst.Name, EditInfoC.mbSord);
						}
					} // check
				} // if dest object does not yet exist ...
				// prepare sord
				Sord dstSord = einfoDst.sord;
				resTransport.Created = !targetExists;
				if (mdDst.GUID != mdMapped.GUID) {
					ELODocMask mdChangeTo = targetWrapper.MaskCache[mdMapped.GUID];
					if (mdChangeTo != null)
						dstSord = dest.changeSordMask(dstSord, mdChangeTo.GUID, _ez).sord;
				}
				dstSord.objKeys = srcSord.objKeys;// Metaobjects
				dstSord.name = srcSord.name;
				dstSord.IDateIso = srcSord.IDateIso;
				dstSord.XDateIso = srcSord.XDateIso;
				dstSord.delDateIso = srcSord.delDateIso;
				dstSord.details = srcSord.details;
				dstSord.type = srcSord.type;
				dstSord.desc = srcSord.desc;
				dstSord.kind = srcSord.kind;
				dstSord.packageName = srcSord.packageName;
				dstSord.hiddenText = srcSord.hiddenText;
				dstSord.regionId = srcSord.regionId;
				if (ctx.TransportGuids)
					dstSord.guid = srcSord.guid;
				// If User Translation is present, do not copy user info from source but from context instead
				if (ctx != null && ctx.TranslateUsers) {
					dstSord.ownerId = ctx.TranslateUser(srcSord.ownerName, srcSord.ownerId);
				} // user translation
				// copy metadata
				if (ctx.Metadata != null && ctx.Metadata.Count > 0) {
					List<ObjKey> newKeys = new List<ObjKey>(dstSord.objKeys);
					ELODocMask destMd = targetWrapper.MaskCache[dstSord.maskName];
					foreach (DictionaryEntry de in ctx.Metadata) {
						string Name = Convert.ToString(de.Key);
						string Value = Convert.ToString(de.Value);
						if (de.Value is DateTime)
							Value = ((DateTime)de.Value).ToString("yyyyMMdd");
						ObjKey k = newKeys.Where(i => string.Compare(i.name, Name, true) == 0).FirstOrDefault();
						if (k == null) {
							k = new ObjKey { name = Name };
							newKeys.Add(k);
							var mdl = destMd.Lines[Name];
							if (mdl != null) {
								k.id = mdl.Index;
							}
						}
						k.data = new string[] { Value };
					}
					dstSord.objKeys = newKeys.ToArray();
				} // if metadata specified ...
				resTransport.TargetObjectID = dstSord.guid;
				SordZ sordZ = new SordZ(SordC.mbLean.bset | 2097152L);
				// transport deletion stati
				if ((dstSord.deleted != srcSord.deleted) && targetExists == true) {
					if (!srcSord.deleted) {
						RestoreOptions ropt = new RestoreOptions();
						ropt.singleObject = true;
						dstSord.deleted = srcSord.deleted;
						dest.restoreSord(dstSord.guid, ropt);
					}
				}
				if (isDoc) {
					// transport document versions
					this.TransportDocVersions(targetWrapper, dest, einfo, ref einfoDst, ref dstSord, _ezChkOut, sordZ, resTransport, versioned, intermediateSave, ctx);
				} else {
					// transport sord only
					dest.checkinSord(dstSord, sordZ, LockC.YES);
				} // if document type ...
				if (ctx != null && srcSord.refPaths != null && srcSord.refPaths.Length > 0 && (ctx.TransportArcPath || ctx.TransportRefPaths)) {
					HashSet<string> dups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					if (ctx.TransportArcPath) {
						try {
							string archPath = this.EnsureRepositoryPathOnTarget(targetWrapper, srcSord.refPaths[0].pathAsString, ctx);
							if (!string.IsNullOrEmpty(archPath)) {
								dups.Add(archPath);
								lock (ctx.SyncObject) {
									targetWrapper.MoveObject(dstSord.guid, archPath);
								}
							}
						} catch (Exception) {
						}
					}
					if (ctx.TransportRefPaths) {
						for (int i = 1; i < srcSord.refPaths.Length; i++) {
							try {
								string refPath = this.EnsureRepositoryPathOnTarget(targetWrapper, srcSord.refPaths[i].pathAsString, ctx);
								if (!string.IsNullOrEmpty(refPath)) {
									if (dups.Add(refPath)) {
										lock (ctx.SyncObject) {
											targetWrapper.CreateReference(dstSord.guid, refPath);
										}
									}
								}
							} catch (Exception) {
							}
						}
					}
				} // check ref paths ...
				string RefPathELOAsBase = "(E10E1000-E100-E100-E100-E10E10E10E00)";
				string RefPathELOWFBase = "(F6C173D7-3F71-4559-91E5-4886139B12CE)";
				string RefPathELOASConfigBase = "(F6C173D7-3F71-4559-91E5-4886139B12CF)";
				string RefPathBusinessSolutions = "Business Solutions";
				string RefPathBusinessSolutionsCustom = "Business Solutions Custom";
				// transport object references
				for (int i = 1; i < srcSord.refPaths.Length; i++) {
					IdPath idp = srcSord.refPaths[i];
					for (int j = 0; j < idp.path.Length; j++) {
						IdName idn = idp.path[j];
						// skip archive base folder ...
						if (idn.guid == RefPathELOAsBase) {
							continue;
						}
						bool usesBusinessSolutions = false;
						// check if Reference Path starts with some well-known ELO structures
						if (!idn.guid.StartsWith("(E10E") &&
							idn.guid != RefPathELOWFBase &&
							idn.guid != RefPathELOASConfigBase &&
							(usesBusinessSolutions = string.Compare(idn.name, RefPathBusinessSolutions) == 0 ||
								string.Compare(idn.name, RefPathBusinessSolutionsCustom) == 0) == false
						) {
							continue;
						}
						string RefPath = null;
						List<string> relativePath = new List<string>();
						string rootId = idn.guid;
						// switch for retransporting the CID values
						if (usesBusinessSolutions) {
							rootId = targetWrapper.GetSordID(@"ARCPATH:/Administration/" + idn.name).ToString();
						}
						// calculate relative path and root id
						for (++j; j < idp.path.Length; j++) {
							relativePath.Add(idp.path[j].name);
						}
						// if relative path exists try to resolve / create it
						if (relativePath.Count > 0) {
							RefPath = string.Join("|", relativePath.ToArray());
							rootId = targetWrapper.LookupRepositoryPath(RefPath, "|", true, null, null, rootId);
						}
						// create reference
						targetWrapper.CreateReference(dstSord.guid, rootId);
					} // i path parts ...
				} // i ref paths ...
				resTransport.ResultCode = TransportObjectResultCode.OK;
			} catch (Exception ex) {
				resTransport.ResultCode = TransportObjectResultCode.Error;
				resTransport.Exception = ex;
			}
			return resTransport;
		} // TransportObject

		/// <summary>
		/// Transports the folder.
		/// </summary>
		/// <param name="sourceId">The source id.</param>
		/// <param name="targetId">The target id.</param>
		/// <param name="targetWrapper">The target wrapper.</param>
		/// <param name="resFolder">The result folder.</param>
		/// <param name="ctx">The context.</param>
		/// <returns>ELOTransportFolderResult.</returns>
		public ELOTransportFolderResult TransportFolder(string sourceId, string targetId, ELOIXWrapper targetWrapper, ELOTransportFolderResult resFolder = null, ELOTransportContext ctx = null) {
			// prepare contexts
			if (ctx == null) { ctx = new ELOTransportContext(this, targetWrapper); }
			EditInfoZ _ez = new EditInfoZ(EditInfoC.mbSordDoc.bset, new SordZ(EditInfoC.mbSordDoc.sordZ.bset | 2097152L));
			// check for existing result folder
			bool newResFolder = false;
			bool restoreDeleted = false;
			if (ctx != null && ctx.RestoreDeleted) { restoreDeleted = true; }
			if (resFolder == null) { resFolder = new ELOTransportFolderResult(); newResFolder = true; }
			Dictionary<string, string> subfolders = new Dictionary<string, string>();
			// init list with Sord and SordId pairs
			int dstTargetFolderId = 0;
			try {
				// check if target folder id is integer parsable
				dstTargetFolderId = targetWrapper.GetSordID(targetId);
				if (!(dstTargetFolderId > 0))
					throw new Exception("");
				// yes fine, it is a nummeric id
			} catch (Exception) {
				// no ...  must be an arcpath
				if (targetId.StartsWith("ARCPATH:")) {
					string arcPath = targetId.Substring("ARCPATH:".Length);
					int foldertype = this.GetSordType(sourceId);
					string tpath = targetWrapper.CreateRepositoryPath(arcPath, arcPath.Substring(0, 1));
					dstTargetFolderId = targetWrapper.GetSordID(tpath);
					targetWrapper.SetSordType(tpath, foldertype);
				} // if not in form of ARCPATH:/...
			} // check
			targetId = dstTargetFolderId.ToString();
			// checkout target folder
			EditInfo einfoTargetFolder = targetWrapper.IndexServer.checkoutSord(targetId, _ez, LockC.YES);
			// transport new folder
			this.TransportObject(sourceId, targetWrapper, einfoTargetFolder, true, null, ctx);
			int chunkSize = 50000;
			List<Sord> srcResult = null;
			List<Sord> dstResult = null;
			// get child items for both folders
			srcResult = this.CollectFolderSords(sourceId, chunkSize);
			dstResult = targetWrapper.CollectFolderSords(targetId, chunkSize);
			// iterate source objects and transport the rest
			foreach (Sord sordSrc in srcResult) {
				//enable handler ...
				if (ctx.TransportHandler != null) {
					ELORepositoryNode tgtNode = new ELORepositoryNode(sordSrc, null, this);
					if (!ctx.TransportHandler.HandleItem(tgtNode)) {
						if (log.IsInfoEnabled)
							log.InfoFormat("Excluding item {0} / {1} due to handler function ...", tgtNode.ShortName, tgtNode.GUID);
						continue;
					}
				}
				// try match
				ELOTransportObjectResult transportObjRes = new ELOTransportObjectResult();
				transportObjRes.SourceObjectID = sordSrc.guid;
				try {
					Sord sordDst = dstResult.SingleOrDefault(i => i.guid == sordSrc.guid);
					EditInfo einfoDst = null;
					bool? dstCheckout = null;
					// if no dest. sord exists, try to find by guid
					if (sordDst == null) {
						try {
							sordDst = targetWrapper.IndexServer.checkoutSord(sordSrc.guid, SordC.mbLean, LockC.NO);
							dstCheckout = true;
							if (sordDst.deleted && !restoreDeleted) {
								sordDst = null;
								throw new Exception("Object is deleted");
							} else {
								targetWrapper.MoveObject(sordDst.guid, targetId);
							}
						} catch (Exception) { }
					}
					//compare with already existing sords ...
					if (sordDst == null) {
						foreach (Sord dstChild in dstResult) {
							if (string.Compare(dstChild.name, sordSrc.name, true) == 0) {
								if (dstChild.type < SordC.LBT_DOCUMENT) {
									sordDst = dstChild;
								} else {
									string srcExt = sordSrc.docVersion.ext;
									string dstExt = dstChild.docVersion.ext;
									if (string.Compare(srcExt, dstExt, true) == 0) {
										sordDst = dstChild;
									}
								}
							}
							if (sordDst != null)
								break;
						} // foreach
					} // if object not found by guid ...
					bool targetExists = true;
					if (sordDst == null) {
						// get source mask
						ELODocMask srcMd = this.MaskCache[sordSrc.maskName];
						ELODocMask dstMd = null;
						// resolve target mask
						try { 
							dstMd = targetWrapper.MaskCache[srcMd.GUID]; 
						} catch(Exception) {
							if (ctx != null && ctx.TransportMasks) {
								TransportMask(srcMd.GUID, targetWrapper);
							}
							dstMd = targetWrapper.MaskCache[srcMd.GUID];
						}
						// create target object
						if (sordSrc.type < SordC.LBT_DOCUMENT)
							einfoDst = targetWrapper.IndexServer.createSord(targetId, dstMd.GUID, _ez);
						else
							einfoDst = targetWrapper.IndexServer.createDoc(targetId, dstMd.GUID, null, _ez);
						if (!dstCheckout.HasValue) {
							try {
								Sord chk = targetWrapper.IndexServer.checkoutSord(sordSrc.guid, SordC.mbOnlyGuid, LockC.NO);
								dstCheckout = true;
							} catch (Exception) {
								dstCheckout = false;
							}
						}
						if (!dstCheckout.Value) {
							// copy guid to target as well
							einfoDst.sord.guid = sordSrc.guid;
						}
						targetExists = false;
					} else {
						// get sord / einfo dest
						if (sordSrc.type < SordC.LBT_DOCUMENT)
							einfoDst = targetWrapper.IndexServer.checkoutSord(sordDst.guid, _ez, LockC.YES);
						else
							einfoDst = targetWrapper.IndexServer.checkoutDoc(sordDst.guid, "-1", _ez, LockC.YES);
					} // if object not found ...
					transportObjRes = this.TransportObject(sordSrc.guid, targetWrapper, einfoDst, targetExists, null, ctx);
					// store matching separate folder in source folder
					if (sordSrc.type < SordC.LBT_DOCUMENT) {
						if (transportObjRes.ResultCode == TransportObjectResultCode.OK) {
							subfolders.Add(sordSrc.guid, einfoDst.sord.guid);
						}
					} // if target folder
				} catch (Exception ex) {
					// Exception during transport operation ...
					transportObjRes.ResultCode = TransportObjectResultCode.Error;
					transportObjRes.Exception = ex;
				}// transport operation
				 // add transport operation result to transport results
				resFolder.ObjectResults.Add(transportObjRes);
			} // foreach sord
			foreach (var kv in subfolders) {
				TransportFolder(kv.Key, kv.Value, targetWrapper, resFolder, ctx);
			} // foreach recurse into subfolders ...
			return resFolder;
		} // TransportFolder

		/// <summary>
		/// Transports the ELO user.
		/// </summary>
		/// <param name="sourceUser">The source user.</param>
		/// <param name="sourceUserId">The source user id.</param>
		/// <param name="destWrapper">The dest wrapper.</param>
		/// <param name="targetUserPrefix">The target user prefix.</param>
		/// <param name="newPassword">The new password.</param>
		/// <returns>UserInfo.</returns>
		internal UserInfo transportELOUser(string sourceUser, int sourceUserId, ELOIXWrapper destWrapper, string targetUserPrefix = null, string newPassword = null) {
			UserInfo userInfo = null;
			if (!string.IsNullOrEmpty(sourceUser) && sourceUserId != -2) {
				if (sourceUserId == 9999) {
					sourceUser = sourceUserId.ToString();
				} else
				if (sourceUserId == 9998) {
					sourceUser = sourceUserId.ToString();
				}
				try {
					// get user info from dest server to check if the user is already migrated
					List<string> users = new List<string>();
					users.Add(sourceUser);
					if (!string.IsNullOrEmpty(targetUserPrefix)) {
						users.Add(targetUserPrefix + sourceUser);
					}
					foreach (string userName in users) {
						try {
							userInfo = destWrapper.IndexServer.checkoutUser(userName, CheckoutUsersC.BY_IDS_RAW, LockC.NO);
						} catch (Exception) { }
					}// try match user ids
					if (userInfo == null) {
						throw new Exception("Cannot find user names [" + string.Join(", ", users.ToArray()) + "]");
					}
				} catch (Exception) {
					// we have to create this user if it does not exist
					if (string.IsNullOrEmpty(newPassword)) {
						string mask = PasswordGenerator.MASK_SIMPLE_SERVER;
						PasswordGenerator pg = new PasswordGenerator(null, null, true, true, true, mask);
						newPassword = pg.Generate();
					}
					UserInfo sourceInfo = this.IndexServer.checkoutUser(sourceUser, CheckoutUsersC.BY_IDS, LockC.NO);
					string targetUserName=sourceInfo.name;
					if (!string.IsNullOrEmpty(targetUserPrefix)) {
						targetUserName=targetUserPrefix+targetUserName;
					}
					userInfo = destWrapper.IndexServer.createUser(null);
					userInfo.name = targetUserName;
					userInfo.pwd = newPassword;
					userInfo.type = sourceInfo.type;
					userInfo.userProps = sourceInfo.userProps;
					userInfo.lastLoginIso = sourceInfo.lastLoginIso;
					userInfo.guid = sourceInfo.guid;
					userInfo.flags = sourceInfo.flags;
					userInfo.flags2 = sourceInfo.flags2;
					userInfo.desc = sourceInfo.desc;
					// do not at all set others ...
					// checkin new user
					int id = destWrapper.IndexServer.checkinUser(userInfo, CheckinUsersC.NEW_USER, LockC.NO);
					userInfo.id = id;
				} // try 
			}
			return userInfo;
		} // transportELOUser

		/// <summary>
		/// Transports the workflow.
		/// </summary>
		/// <param name="sourceWorkflowId">The source workflow id.</param>
		/// <param name="destWrapper">The dest wrapper.</param>
		/// <returns>System.Int32[].</returns>
		public int[] TransportWorkflow(string sourceWorkflowId, ELOIXWrapper destWrapper) {
			IXConnIXServicePortIF_2 eloix = this.IndexServer;
			IXConnIXServicePortIF_2 dest = destWrapper.IndexServer;
			LockZ dstLock = LockC.NO;
			WFDiagram srcTmpl = eloix.checkoutWorkflowTemplate(sourceWorkflowId, null, WFDiagramC.mbAll, LockC.NO);
			WFDiagram dstTmpl = null;
			// check if workflow already exists ...
			try {
				dstTmpl = dest.checkoutWorkflowTemplate(srcTmpl.guid, null, WFDiagramC.mbAll, LockC.YES);
				dstLock = LockC.YES;
			} catch (Exception) {
				dstTmpl = dest.createWorkFlow(srcTmpl.name, WFTypeC.TEMPLATE);
			}
			// estimate subworkflow user id references
			foreach (WFNode n in srcTmpl.nodes) {
				if (n.type == (int)WorkflowNodeType.CallSubWorkflow) {
					int[] swfids = this.TransportWorkflow(n.subTemplateId.ToString(), destWrapper);
					n.subTemplateId = swfids[0];
				} // workflow
				  // estimate node user ids
				if (n.userId >= 0) {
					UserInfo dstUser = this.transportELOUser(n.userName, n.userId, destWrapper);
					n.userId = dstUser.id;
					n.userName = dstUser.name;
				} // check owner
				if (n.timeLimitEscalations != null) {
					foreach (WFTimeLimit tl in n.timeLimitEscalations) {
						if (tl.userId >= 0) {
							UserInfo dstUser = this.transportELOUser(tl.userName, tl.userId, destWrapper);
							tl.userId = dstUser.id;
							tl.userName = dstUser.name;
						}
					} // foreach check timeLimitEscalations ...
				}// if
			} // foreach transport users of flow template
			if (!string.IsNullOrEmpty(srcTmpl.guid))
				dstTmpl.guid = srcTmpl.guid;
			UserInfo owner = this.transportELOUser(srcTmpl.ownerName, srcTmpl.ownerId, destWrapper);
			UserInfo tlusr = this.transportELOUser(srcTmpl.timeLimitUserName, srcTmpl.timeLimitUserId, destWrapper);
			#region Copy Properties
			dstTmpl.flags = srcTmpl.flags;
			dstTmpl.parentFlowId = srcTmpl.parentFlowId;
			dstTmpl.access = srcTmpl.access;
			dstTmpl.acl = srcTmpl.acl;
			dstTmpl.aclItems = srcTmpl.aclItems;
			dstTmpl.activeAcl = srcTmpl.activeAcl;
			dstTmpl.activeAclItems = srcTmpl.activeAclItems;
			dstTmpl.callNodeId = srcTmpl.callNodeId;
			dstTmpl.completionDateIso = "";
			dstTmpl.deleted = srcTmpl.deleted;
			dstTmpl.lockId = -1;
			dstTmpl.lockName = null;
			dstTmpl.timeLimitEscalations = srcTmpl.timeLimitEscalations;
			dstTmpl.timeLimit = srcTmpl.timeLimit;
			dstTmpl.timeLimitIso = srcTmpl.timeLimitIso;
			if (dstTmpl.timeLimitEscalations != null) {
				foreach (var tl in dstTmpl.timeLimitEscalations) {
					if (tl.userId >= 0) {
						UserInfo tlus = this.transportELOUser(tl.userName, tl.userId, destWrapper);
						tl.userId = tlus.id;
						tl.userName = tlus.name;
					}
				}
			}
			if (owner != null) {
				dstTmpl.ownerId = owner.id;
				dstTmpl.ownerName = owner.name;
			}
			dstTmpl.prio = srcTmpl.prio;
			dstTmpl.version = srcTmpl.version;
			dstTmpl.type = srcTmpl.type;
			dstTmpl.TStampSync = srcTmpl.TStampSync;
			dstTmpl.tStamp = srcTmpl.tStamp;
			if (tlusr != null) {
				dstTmpl.timeLimitUserName = tlusr.name;
				dstTmpl.timeLimitUserId = tlusr.id;
			}
			dstTmpl.matrix = srcTmpl.matrix;
			dstTmpl.nodes = srcTmpl.nodes;
			dstTmpl.nameTranslationKey = srcTmpl.nameTranslationKey;
			dstTmpl.name = srcTmpl.name;
			dstTmpl.hidden = srcTmpl.hidden;
			dstTmpl.processOnServerId = srcTmpl.processOnServerId;
			if (string.IsNullOrEmpty(dstTmpl.nodes[0].name))
				dstTmpl.nodes[0].name = dstTmpl.name;
			#endregion Copy Properties

			// transport also wf users & new groups ...
			List<AclItem> aclItemList = new List<AclItem>();
			foreach (AclItem ai in dstTmpl.aclItems) {
				// map mixed nodes
				// ai.type == 2 is an object id
				if (ai.type == 0 || ai.type == 1 || ai.type == 200) {
					if (ai.type != 200) {
						UserInfo ui = this.transportELOUser(ai.name, ai.id, destWrapper);
						ai.name = ui.name;
						ai.id = ui.id;
						if ((ai.access & 1) == 1) {
							ai.access |= 16;
						}
					} // leave dynamic groups
					aclItemList.Add(ai);
				} // if user or group
			} // foreach aclItem

			dstTmpl.aclItems = aclItemList.ToArray();
			return dest.checkinWorkflowTemplate(dstTmpl, WFDiagramC.mbAll, dstLock);
		} // TransportWorkflow
		#endregion IELOIXWrapper implementation
		#region IELOHasIxInterface implementation
		/// <summary>
		/// Writes the note.
		/// </summary>
		/// <param name="note">The note.</param>
		public void WriteNote(ELONote note) {
			if (log.IsDebugEnabled)
				log.DebugFormat("ELOIXWrapper::WriteNote() entering");
			try {
				lock (this.IndexServer) {
					int[] noteids = m_eloix.checkinNotes(null, new Note[] { note }, NoteC.mbAll, LockC.YES);
					note.ID = noteids[0];
					log.InfoFormat("Note written for ObjectID := {0} --> NoteID := {1}", note.ParentID, note.ID);
				}
			} catch (Exception ex) {
				if (log.IsErrorEnabled)
					log.Error("WriteNote() error occured: ", ex);
				this.checkException(ex);
				throw;
			}
			if (log.IsDebugEnabled)
				log.DebugFormat("ELOIXWrapper::WriteNote() leaving");
		} // WriteNote

		/// <summary>
		/// Writes the reminder.
		/// </summary>
		/// <param name="reminder">The reminder.</param>
		public void WriteReminder(ELOReminder reminder) {
			if (log.IsDebugEnabled)
				log.DebugFormat("ELOIXWrapper::WriteReminder() entering");
			try {
				lock (this.IndexServer) {
					int[] noteids = m_eloix.checkinReminder(reminder.InnerReminder, null, false, LockC.NO);
					reminder.ID = noteids[0];
					if (log.IsInfoEnabled)
						log.InfoFormat("Reminder written for ObjectID := {0} --> NoteID := {1}", reminder.ObjectId, reminder.ID);
				}
			} catch (Exception ex) {
				if (log.IsErrorEnabled)
					log.Error("WriteReminder() error occured: ", ex);
				this.checkException(ex);
				throw;
			}
			if (log.IsDebugEnabled)
				log.DebugFormat("ELOIXWrapper::WriteReminder() leaving");
		} // WriteReminder
		#endregion IELOHasIxInterface implementation
	} // ELOIXWrapper
} // Namespace 
