// Stand-in for Evritra.Modern.CoreTypes, Evritra's own library (served by no registry): only the members that NotificationsView calls, written from its callers.
using System;

namespace Evritra.Modern.CoreTypes.Services.EligibilityFilter
{
    /// <summary>
    /// Thrown when a message's eligibility cannot be decided.
    /// </summary>
    public class EligibilityException : Exception
    {
        /// <summary>
        /// Creates the exception with its reason.
        /// </summary>
        public EligibilityException(string message)
            : base(message)
        { }
    }
}
