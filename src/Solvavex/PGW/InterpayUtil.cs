/*
 * Sends a JSON POST to a local card-payment service at localhost port 8080 and turns its reply
 * into a PaymentLine. A null amount sends only a connectivity check and reports success in a
 * message box. An amount sends a Sale request, reads the JSON response and copies its fields into
 * PGWProperties. Connection failures are logged and shown to the user, and the method then returns
 * null.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Runtime;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using static System.Net.Mime.MediaTypeNames;

namespace Solvavex.PGW
{
    public class InterpayUtil
    {
        /// <summary>
        /// Returns null both for the connectivity check and after any WebException, so callers must
        /// handle a null result. Only WebException is caught here, and any other exception, such as
        /// one from parsing the reply, reaches the caller.
        /// </summary>
        internal static PaymentLine interpayTransaction(String amount)
        {
            try
            {
                LoggingUtil.info("Starting Interpay transaction with amount " + amount);
                
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("https://localhost:8080");
                // The callback accepts the server certificate when it has no policy errors, or
                // whenever the request URI is a loopback address.
                httpWebRequest.ServerCertificateValidationCallback =
                   new System.Net.Security.RemoteCertificateValidationCallback(
              (sender, cert, chain, error) => error == System.Net.Security.SslPolicyErrors.None || httpWebRequest.RequestUri.IsLoopback);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The default body is the connectivity check. An amount replaces it with a
                    // Sale request and is inserted as a JSON string exactly as passed, so "12.50"
                    // gives "amount": "12.50".
                    string json = "{\"checkMiuraConnectivity\" :\"1\"} ";
                    if (amount != null)
                        json = "{\"transaction_type\" :\"Sale\" ," +
                            "\"amount\": \"" + amount + "\"} ";
                     streamWriter.Write(json);   
                }
                // For the check, success is shown as soon as the request body is written, and the
                // response is never read.
                if(amount== null)
                {
                    System.Windows.Forms.MessageBox.Show("Success", "Status");
                    return null;
                }
                else
                {
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        LoggingUtil.info("Result of Interpay transaction is " + result);
                        // The reply is deserialized as dynamic, so each field is looked up by name
                        // at run time.
                        dynamic resultPayment = JsonConvert.DeserializeObject(result);
                        string approvalCode = resultPayment.approvalCode;
                        string rrNumber = resultPayment.rrNumber;
                        string deviseSerialNo = resultPayment.deviseSerialNo;
                        string cardSchemeName = resultPayment.cardSchemeName;
                        string localReferenceNumber = resultPayment.localReferenceNumber;
                        string txnId = resultPayment.txnId;
                        string respCode = resultPayment.respCode;
                        // The nested initializer sets the remaining fields on the pgwProperties
                        // object the constructor already created, rather than replacing it.
                        return new PaymentLine(new PGWProperties(approvalCode, rrNumber, deviseSerialNo, cardSchemeName, "",
                               localReferenceNumber, txnId, respCode))
                        {
                            pgwProperties =
                            {
                                de55Response = (string)(resultPayment.de55Response),
                                cardType = (string)(resultPayment.cardType),
                                maskedCardNumber = (string)(resultPayment.maskedCardNumber),
                                failed = (bool)(resultPayment.isFailed),
                                message = (string)(resultPayment.message)
                            }
                        };
                    }
                }
                
               
                
            }
            catch (System.Net.WebException e)  
            {
                // Any WebException, whether a refused connection or an error status from
                // GetResponse, is reported as the local service not running.
                System.Windows.Forms.MessageBox.Show("Please run softpos application","Status");
                LoggingUtil.error("Please run softpos application");
                LoggingUtil.error(e);
                return null;
            }
           
        }

    }
}
