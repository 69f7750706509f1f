/*
 * Runs one terminal request, either a payment or a lookup of the last transaction, and turns it
 * into a PaymentLine for the caller. The terminal is created on first use from connectionType's
 * name and then kept in a shared static field. Progress and outcome are shown through
 * MainForm.ChangeStatus, and every failure path returns an empty PaymentLine.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;


namespace Solvavex.PGW
{
    public class PGWUtil
    {
        /// <summary>
        /// Shared settings; connect itself reads only connectionType, and only while pgwTerminal is
        /// still null.
        /// </summary>
        static public String comPort, ipAddress;
        static public ConnectionTypes connectionType;
        static public PgwTerminal pgwTerminal;
        internal static async Task<PaymentLine> connect(decimal amount, string txnRefNumber, Boolean fetchLastTxnInfo)
        {
            String status = "";
            try
            {
                // Once a terminal is cached, later changes to connectionType have no effect until
                // pgwTerminal is set back to null.
                if (pgwTerminal == null)
                    pgwTerminal = MainForm.pgwTerminalByType(connectionType.ToString());
                String infoMsg = fetchLastTxnInfo ? "Fetching last transaction" : "Payment Transaction with value " + amount.ToString();
                MainForm.ChangeStatus(infoMsg + " is processing");
                PaymentLine line;
                if (fetchLastTxnInfo)
                    line = await pgwTerminal.fetchLastTrxInfo(txnRefNumber);
                else line = await pgwTerminal.pay(amount, txnRefNumber);
                // The early return leaves status empty, so the finally block clears the status
                // text.
                if (line == null) return new PaymentLine();
                string lineJson = JsonConvert.SerializeObject(line);
                LoggingUtil.info("Response of payment transaction is " + lineJson);
                string resultMsg = infoMsg + " Completed successfully ";
                // The failure check applies to payments only; lookups are filtered by reference in
                // clearPropsIfNeeded.
                if (!fetchLastTxnInfo && pgwTerminal.invalidPaymentLine(line))
                    resultMsg = "Payment Transaction Failed! - " + line.pgwProperties.message;
                status = resultMsg;
                return line.clearPropsIfNeeded(fetchLastTxnInfo, txnRefNumber);
            }
            catch (Exception ex)
            {
                LoggingUtil.error(ex);
            }
            finally
            {
                // Runs on every path; after an exception or a null line, status is still "", so
                // the status text is cleared.
                MainForm.ChangeStatus(status);

            }
            return new PaymentLine();
        }
    }
}
