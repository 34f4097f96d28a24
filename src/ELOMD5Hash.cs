/*
 * Computes an MD5 digest of data fed in chunks and keeps it, together with a file name, as
 * attributes for XML serialization. Callers pass each chunk to TransformBlock and the last chunk
 * to TransformFinalBlock, which stores the hash.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [XmlRoot(ElementName="md5hash")]
    public class ELOMD5Hash : IDisposable
    {

        private string m_fileName = string.Empty;

        private string m_md5Hash = string.Empty;

        private MD5CryptoServiceProvider m_cryptoProvider = null;
        
        public void Dispose()
        {
            // After disposal, the next call recreates the provider and starts a fresh hash.
            if (m_cryptoProvider != null)
            {
                m_cryptoProvider.Dispose();
                m_cryptoProvider = null;
            }
        }

        [XmlAttribute(AttributeName="filename")]
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        [XmlAttribute(AttributeName="md5")]
        public string MD5
        {
            get { return m_md5Hash; }
            set { m_md5Hash = value; }
        }

        public void TransformBlock(byte[] data, int length)
        {
            // The provider is created on first use, so the object holds no crypto state until data
            // arrives.
            if (m_cryptoProvider == null)
            {
                m_cryptoProvider = new MD5CryptoServiceProvider();
            }
            m_cryptoProvider.TransformBlock(data, 0, length, null, 0);
        }

        public void TransformFinalBlock(byte[] data, int length)
        {
            if (m_cryptoProvider == null)
            {
                m_cryptoProvider = new MD5CryptoServiceProvider();
            }
            m_cryptoProvider.TransformFinalBlock(data, 0, length);
            // The hash is stored as 32 uppercase hex digits without dashes.
            m_md5Hash = BitConverter.ToString(m_cryptoProvider.Hash).Replace("-", "");
        }

    }
}
