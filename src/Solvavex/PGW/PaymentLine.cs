/*
 * Wraps the PGWProperties returned by a terminal and drops a last-transaction result that belongs
 * to another reference.
 */
using System;

namespace Solvavex.PGW
{
    public class PaymentLine
    {        
        public PGWProperties pgwProperties { get; set; }
        public PaymentLine() { }
        public PaymentLine(PGWProperties pgwProperties_) {
            pgwProperties = pgwProperties_;
        }
        /// <summary>
        /// For a payment it returns the line unchanged. For a lookup it keeps the properties only
        /// when ecrRefNum equals txnRefNumber; with a request for "A12" and a stored "A11", the
        /// properties are replaced with an empty set.
        /// </summary>
        public PaymentLine clearPropsIfNeeded(Boolean fetchLastTxnInfo, String txnRefNumber)
        {
            if (!fetchLastTxnInfo) return this;
            if (pgwProperties == null || pgwProperties.ecrRefNum != txnRefNumber)
                pgwProperties = new PGWProperties();
            return this;
        }
    }
}
