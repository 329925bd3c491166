/*
 * Verifies the single Signature element of an XML file against an RSA public key given as XML key
 * text. It returns the outcome as a bool and logs failures instead of throwing them, and it logs
 * the verification time at debug level.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows;
using System.Xml;
using NLog;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Properties;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public static class XmlSignChecker
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        [Localizable(true)]
        public static bool CheckXmlSign(string publicKey, string fileName)
        {
            try
            {
                var stopWatch = Stopwatch.StartNew();
                var key = new RSACryptoServiceProvider();
                key.FromXmlString(publicKey);
                // Whitespace is preserved because the signature covers the exact text; a null
                // resolver keeps parsing from fetching external resources.
                var xmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                xmlDoc.Load(fileName);
                var signedXml = new SignedXml(xmlDoc);
                var sigNodes = xmlDoc.GetElementsByTagName("Signature");
                // Exactly one Signature element is accepted; a file with none, or with two or
                // more, gives false without verification.
                if (sigNodes.Count <= 0)
                    return false;
                if (sigNodes.Count >= 2)
                    return false;
                signedXml.LoadXml((XmlElement)sigNodes[0]);
                var result = signedXml.CheckSignature(key);
                stopWatch.Stop();
                Logger.Debug(string.Format(Resources.CheckSignature, fileName, stopWatch.Elapsed));
                return result;
            }
            catch (Exception e)
            {
                // Any failure, such as an unreadable file, malformed XML or a bad key string, is
                // logged and reported as an unverified signature.
                Logger.Error(e);
                return false;
            }
        }
    }
}
