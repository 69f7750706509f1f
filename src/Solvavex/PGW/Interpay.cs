/*
 * Sends card payments and status probes as JSON over HTTPS POST to a local payment service on port
 * 8080, and maps its JSON replies into PaymentLine objects. pay and fetchLastTrxInfo both call the
 * static interpayTransaction, which sends either a sale body or a lookup body, reads the whole
 * reply and copies its fields into PGWProperties. A WebException is logged and turned into an
 * error message or a null result, and invalidPaymentLine treats that null as invalid.
 */
namespace Solvavex.PGW
{
    using Newtonsoft.Json;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using System.Net;
    using System.Web.Http.Controllers;

    class Interpay : PgwTerminal
    {
        /// <summary>
        /// None of the port or address arguments are read, so the probe always goes to the fixed
        /// local endpoint. Only a WebException, which GetResponse raises on a connection failure or
        /// an error HTTP status, produces the error message.
        /// </summary>
        public async override System.Threading.Tasks.Task<string> checkStatus(ComboBox comPortCombo, TextBox ipPart1Field, TextBox ipPart2Field, TextBox ipPart3Field, TextBox ipPart4Field)
        {
            try
            {
                
                HttpWebRequest httpWebRequest = WebRequest.Create("https://localhost:8080") as HttpWebRequest;
                httpWebRequest.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(delegate { return true; });
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    string json = "{\"checkMiuraConnectivity\" :\"1\"} ";
                    streamWriter.Write(json);
                }
                // The reply body is never read. Getting any response counts as success, and
                // closing it releases the connection.
                httpWebRequest.GetResponse().Close();
            }
            catch (WebException ex)
            {
                LoggingUtil.error("Please run softpos application");
                LoggingUtil.error(ex);
                return "Please run softpos application";
            }
            return "Success";
        }

        public async override System.Threading.Tasks.Task<PaymentLine> fetchLastTrxInfo(String refNum)
        {
            return interpayTransaction("", refNum, true);           
        }

        public async override System.Threading.Tasks.Task<PaymentLine> pay(decimal amount, String txnRefNumber)
        {
            // The invariant culture keeps a period as the decimal separator on every machine
            // locale, so 12.5m is sent as "12.50".
            return interpayTransaction(amount.ToString("0.00", CultureInfo.InvariantCulture), txnRefNumber, false);
        }

        internal static PaymentLine interpayTransaction(String amount, String txnRefNumber, Boolean fetchLastTxnInfo)
        {
            try
            {
                LoggingUtil.info("Starting Interpay transaction with amount " + amount);
                HttpWebRequest httpWebRequest = WebRequest.Create("https://localhost:8080") as HttpWebRequest;
                httpWebRequest.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(delegate { return true; });
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    string json = "{\"transaction_type\" :\"Sale\" ,\"amount\": \"" + amount + "\",\"transactionRefNo\":\""+txnRefNumber+ "\"} ";
                    // The lookup body replaces the sale body entirely and carries only the payment
                    // app marker and the reference number, so the empty amount from
                    // fetchLastTrxInfo is never sent.
                    if (fetchLastTxnInfo)
                        json = "{\"paymentApp\" :\"softpos\" ,\"transactionRefNo\":\"" + txnRefNumber + "\"} ";
                    streamWriter.Write(json);
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    LoggingUtil.info("Result of Interpay transaction is " + result);
                    dynamic data = JsonConvert.DeserializeObject(result);
                    // A reply that deserializes to null gives an empty PaymentLine rather than
                    // null, so it stays distinct from a transport failure.
                    if (data == null)
                        return new PaymentLine();
                    else
                        return new PaymentLine(new PGWProperties((string)data.approvalCode, (string)data.rrNumber, (string)data.deviseSerialNo, (string)data.cardSchemeName, "", (string)data.localReferenceNumber, (string)data.txnId, (string)data.respCode))
                        {
                            // This nested initializer sets fields on the PGWProperties the
                            // constructor already built. A missing isFailed field makes the bool
                            // cast throw, and only WebException is caught below.
                            pgwProperties =
                        {
                            de55Response = (string)data.de55Response, cardType = (string)data.cardType, maskedCardNumber = (string)data.maskedCardNumber, failed = (bool)data.isFailed, message = (string)data.message
                        }
                        };
                }
            }
            catch (WebException e)
            {
                // The message box blocks until it is dismissed, and then the method falls through
                // to return null.
                MessageBox.Show("Please run softpos application", "Status");
                LoggingUtil.error("Please run softpos application");
                LoggingUtil.error(e);
                
            }
            return null;
        }
        public override bool invalidPaymentLine(PaymentLine line)
        {
            return line == null || line.pgwProperties.failed;
        }
    }
}
