/*
 * Defines what each terminal kind must provide: paying, fetching the last transaction, judging a
 * result invalid, and checking its connection from the settings controls.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Solvavex.PGW
{
    public abstract class PgwTerminal
    {
        public abstract Task<PaymentLine> pay(decimal amount, String txnRefNumber);
        public abstract Task<PaymentLine> fetchLastTrxInfo(String refNum);
        public abstract bool invalidPaymentLine(PaymentLine line);
        /// <summary>
        /// Receives the COM port picker and four separate text boxes, one for each IP address
        /// octet.
        /// </summary>
        public abstract Task<String> checkStatus(System.Windows.Forms.ComboBox comPortCombo, TextBox ipPart1Field, TextBox ipPart2Field, TextBox ipPart3Field, TextBox ipPart4Field);
    }

}
