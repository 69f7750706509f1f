/*
 * Holds one payment-gateway result as plain settable strings plus a failure flag, and PaymentLine
 * wraps it. PGWUtil reads message when building a failed-payment status, and PaymentLine compares
 * ecrRefNum with the requested reference.
 */
using System;

namespace Solvavex.PGW
{
    public class PGWProperties
    {
        public String panNum { get; set; }
        public String stanNum { get; set; }
        public String terminalId { get; set; }
        public String schemeId { get; set; }
        public String merchantId { get; set; }
        public String ecrRefNum { get; set; }
        public String authCode { get; set; }
        public String respCode { get; set; }
        public String de55Response { get; set; }
        public String cardType { get; set; }
        public String maskedCardNumber { get; set; }        
        /// <summary>
        /// Shown in the status text when a terminal reports a payment as invalid.
        /// </summary>
        public String message { get; set; }
        public bool failed { get; set; }

        public PGWProperties() { }
        /// <summary>
        /// Sets only the eight identifiers it takes; de55Response, cardType, maskedCardNumber and
        /// message stay null, and failed stays false.
        /// </summary>
        public PGWProperties(String panNum_, String stanNum_, String terminalId_, String schemeId_, String merchantId_, String ecrRefNum_, String authCode_, String respCode_)
        {
            panNum = panNum_;
            stanNum = stanNum_;
            terminalId = terminalId_;
            schemeId = schemeId_;
            merchantId = merchantId_;
            ecrRefNum = ecrRefNum_;
            authCode = authCode_;
            respCode = respCode_;
        }

    }
}
