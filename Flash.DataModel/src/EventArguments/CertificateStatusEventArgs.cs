/*
 * Immutable event data holding one flag, set at construction, that tells whether a certificate is
 * valid.
 */
using System;

namespace Flash.DataModel.EventArguments
{
    public class CertificateStatusEventArgs : EventArgs
    {
        #region Constructors

        public CertificateStatusEventArgs(bool certificateIsValid)
        {
            CertificateIsValid = certificateIsValid;
        }

        #endregion Constructors

        #region Properties

        public bool CertificateIsValid { get; }

        #endregion Properties
    }
}
