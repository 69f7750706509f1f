/*
 * Drives a payment terminal through a local WebSocket bridge. Each command is a small JSON text
 * sent by paymentRequest, which opens a fresh connection, reads one full reply and closes it. Sale
 * and last-transaction replies go to toPaymentLine, which checks API_Status, parses the nested
 * JsonResult string and maps its fields onto a PaymentLine. checkStatus sends CHECK_STATUS and
 * reduces the reply to "Success" or a failure text. Errors are logged and come back as empty
 * strings or empty PaymentLine objects, not as exceptions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Text;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CSharp.RuntimeBinder;
using System.Windows.Forms;

namespace Solvavex.PGW
{
    /// <summary>
    /// Calls share no state: every request builds and disposes its own socket.
    /// </summary>
    class Neoleap : PgwTerminal
    {

        /// <summary>
        /// Asks the terminal for its most recent transaction, which the status texts below advise
        /// after codes 4, 5 and 7; the reply is mapped exactly like a sale.
        /// </summary>
        public override async Task<PaymentLine> fetchLastTrxInfo(string refNum)
        {
            var resp = await paymentRequest("{\"Command\": \"GET_LAST_TRX\"}");
            return toPaymentLine(resp);
        }

        public override async Task<PaymentLine> pay(decimal amount, string txnRefNumber)
        {
            // The request is built by string concatenation, so txnRefNumber is inserted without
            // JSON escaping; the amount is written with a decimal point whatever the culture.
            String request = "{\"Command\": \"SALE\",\"Amount\": \"" + amount.ToString(CultureInfo.InvariantCulture) + "\",\"AdditionalData\":\"" + txnRefNumber + "\"}";
            // For amount 12.5m the body carries "Amount": "12.5"; the reply, which is empty on any
            // failure, goes through the same mapping as the other commands.
            var resp = await paymentRequest(request);
            return toPaymentLine(resp);
        }

        /// <summary>
        /// Sends one JSON command and returns the terminal's complete text reply. It returns an
        /// empty string when the socket does not open or when an exception occurs before the reply
        /// is decoded. Each call connects, sends, receives and closes, in that order.
        /// </summary>
        public async Task<string> paymentRequest(string request)
        {
            String responseMessage = "";
            try
            {
                LoggingUtil.info("Here is the body of neoleap request : " + request);
                using (ClientWebSocket webSocket = new ClientWebSocket())
                {
                    // The bridge address is fixed, so something must be listening on this local
                    // port and path.
                    Uri serverUri = new Uri("ws://localhost:8080/neoleap_integration");
                    await webSocket.ConnectAsync(serverUri, CancellationToken.None);
                    // The socket must be open before sending; otherwise it is closed and an empty
                    // reply is returned.
                    if (!(webSocket.State == WebSocketState.Open))
                    {
                        LoggingUtil.error("Connection failed to neoleap, please check your setup and configurations!");
                        await closeSocket(webSocket);
                        return "";
                    }

                    LoggingUtil.info("Successfully connected to neoleap");

                    // Sent as a single text frame with endOfMessage set to true.
                    ArraySegment<byte> bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(request));
                    await webSocket.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);

                    LoggingUtil.info("Request sent to neoleap : " + request);

                    // Receives into 4096 bytes at a time until the end of the message, so a longer
                    // reply, or one split over several frames, arrives whole.
                    var buffer = new ArraySegment<byte>(new byte[4096]);
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
                            // Only result.Count bytes are copied, because the buffer is reused and
                            // bytes past that count may be left from an earlier read. For example,
                            // a 5000-byte reply could arrive as 4096 and then 904 bytes.
                            message.Write(buffer.Array, 0, result.Count);
                        } while (!result.EndOfMessage);
                        // Decoding waits until the whole message is gathered, so a multi-byte
                        // UTF-8 character split across two reads stays intact.
                        responseMessage = Encoding.UTF8.GetString(message.ToArray());
                    }

                    LoggingUtil.info("Response from neoleap : " + responseMessage);

                    // closeSocket handles its own errors, so the reply is still returned if
                    // closing fails.
                    await closeSocket(webSocket);
                    return responseMessage;
                }

            }
            catch (Exception e)
            {
                LoggingUtil.error("Error while processing neoleap request!");
                LoggingUtil.error(e);
            }
            // Reached only after an exception; this is the empty string unless the reply had
            // already been decoded.
            return responseMessage;

        }

        /// <summary>
        /// Closes with a normal closure status and logs any error instead of rethrowing, so it can
        /// be called from either exit path above.
        /// </summary>
        private static async Task closeSocket(ClientWebSocket webSocket)
        {
            try
            {
                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
                LoggingUtil.info("Neoleap web socket closed");
            }
            catch (Exception e)
            {
                LoggingUtil.error("Error while closing web socket!");
                LoggingUtil.error(e);
            }
        }

        /// <summary>
        /// Maps the terminal's API_Status codes to operator guidance; "0" reads as "Execution
        /// Successful" and any code not listed as a failure with that code.
        /// </summary>
        public string statusDescription(string apiStatus)
        {
            switch (apiStatus)
            {
                case "2":
                    return "The terminal is not responding to requests transmitted by the host,Check the connection and cable. Terminal powered off or not. Any special messages on terminal’s screen";

                case "3":
                    return "The serial port assigned for communicating is not present or is being used by another process";

                case "4":
                    return "An unexpected error has occurred and the result might be corrupted,If the problem is persisting, call the vendor for support.The call of get last transaction result isneeded to check the last transaction status before initiating any new transaction";

                case "5":
                    return "An error returned if there is no response from the terminal during the transaction executionCheck hardware health and connectivity.It will need to check the last transaction result before initiating any new transaction in case of result missing from previous transaction.";

                case "7":
                    return "This error is return if there no acknowledgement on the payment requestSystem shall send “GET LAST TRANSACTION” request to check if payment placed or not and to check the transaction status if exist.";

                case "0":
                    return "Execution Successful";
            }
            // Unlisted codes and a missing status (null) fall through to here; for null the text
            // ends right after "status ".
            return "Execution failed with status " + apiStatus;
        }

        /// <summary>
        /// Returns null for a null input. It returns an empty PaymentLine for an unparsable,
        /// non-successful or malformed reply. A filled line is returned only when API_Status is
        /// "0".
        /// </summary>
        public PaymentLine toPaymentLine(string lineJson)
        {
            try
            {
                if (lineJson == null)
                {
                    return null;
                }
                LoggingUtil.info("Here is the response of neoleap request : " + lineJson);
                dynamic respObj = JsonConvert.DeserializeObject<dynamic>(lineJson);
                if (respObj == null)
                {
                    return new PaymentLine();
                }
                string apiResp = respObj.API_Status;
                if (apiResp != "0")
                {
                    LoggingUtil.error("Neoleap api status : " + statusDescription(apiResp));
                    return new PaymentLine();
                }

                LoggingUtil.info("Neoleap api status : Execution Successful");

                // JsonResult carries the transaction details as a JSON string inside the outer
                // object, so it is parsed a second time.
                string jsonStr = respObj.JsonResult;
                dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>(jsonStr);
                // Missing detail fields become null through the string casts instead of failing; a
                // null JsonResult makes the second parse throw, which the catch below turns into
                // an empty line.
                PaymentLine line = new PaymentLine(new PGWProperties(
                    (string)jsonObj.PrimaryAccountNumber,
                    (string)jsonObj.TransactionSTAN,
                    (string)jsonObj.CardAcceptorTerminalId,
                    (string)jsonObj.CardSchemeID,
                    (string)jsonObj.MerchantNameEnglish,
                    (string)jsonObj.ECRReferenceNumber,
                    (string)jsonObj.TransactionAuthCode,
                    (string)jsonObj.StatusCode
                    ));
                // Four more properties are copied from the same parsed details after construction.
                line.pgwProperties.de55Response = (string)jsonObj.ResponseCodeDescription;
                line.pgwProperties.cardType = (string)jsonObj.CardScheme;
                line.pgwProperties.maskedCardNumber = (string)jsonObj.CardAcceptorIdCode;
                line.pgwProperties.message = (string)jsonObj.TransactionResponseEnglish;
                return line;
            }
            catch (Exception e)
            {
                LoggingUtil.error(e);
            }
            return new PaymentLine();
        }

        /// <summary>
        /// Sends CHECK_STATUS and reports "Success" only when TerminalStatus contains "ready" in
        /// any letter case. An empty or unparsable reply, or a missing TerminalStatus, ends in the
        /// failure message.
        /// </summary>
        public override async Task<string> checkStatus(ComboBox comPortCombo, TextBox ipPart1Field, TextBox ipPart2Field, TextBox ipPart3Field, TextBox ipPart4Field)
        {
            var failureMsg = "Failed! please check setup, the connection and cable";
            try
            {
                var resp = await paymentRequest("{\"Command\" :\"CHECK_STATUS\"} ");
                dynamic respObj = JsonConvert.DeserializeObject<dynamic>(resp);
                if (respObj == null)
                    return failureMsg;
                String status = respObj.TerminalStatus;
                return status.ToLower().Contains("ready") ? "Success" : failureMsg;

            }
            catch (Exception e)
            {
                LoggingUtil.error("Error while check status of neoleap terminal");
                LoggingUtil.error(e);
            }
            return failureMsg;
        }

        /// <summary>
        /// A line counts as invalid when it is absent or its pgwProperties carry no authCode.
        /// </summary>
        public override bool invalidPaymentLine(PaymentLine line)
        {
            return line == null || line.pgwProperties.authCode == null;
        }
    }
}
