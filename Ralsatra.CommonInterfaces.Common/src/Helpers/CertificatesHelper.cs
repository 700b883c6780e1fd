using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public static class CertificatesHelper
    {
        private static readonly List<X509Certificate2> _trustedRoots = new();

        /// <summary>
        /// Trusts a root CA of this installation (besides the machine's store) for server certificates.
        /// </summary>
        public static void AddTrustedRoot(X509Certificate2 root)
        {
            if (root == null)
            {
                return;
            }

            lock (_trustedRoots)
            {
                if (!_trustedRoots.Exists(r => r.Thumbprint == root.Thumbprint))
                {
                    _trustedRoots.Add(root);
                }
            }
        }

        /// <summary>
        /// True when the certificate is in its validity period and chains to a root of the machine's store
        /// or to a root added with <see cref="AddTrustedRoot"/>.
        /// </summary>
        public static bool ServerCertificateIsValid(X509Certificate2 certificate)
        {
            if (certificate == null || DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter)
            {
                return false;
            }

            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                if (chain.Build(certificate))
                {
                    return true;
                }
            }

            lock (_trustedRoots)
            {
                if (_trustedRoots.Count == 0)
                {
                    return false;
                }

                using var customChain = new X509Chain();
                customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                customChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                customChain.ChainPolicy.CustomTrustStore.AddRange(_trustedRoots.ToArray());
                return customChain.Build(certificate);
            }
        }
    }
}
