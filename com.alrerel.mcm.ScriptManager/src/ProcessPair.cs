/*
 * Pairs a left client's connections with a right client's connections for one session and relays
 * messages between them, one exchange at a time. The caller stores each incoming connection in
 * NewClient/NewStream and its request in LeftRequest or RightRequest, then calls handleLeftRequest
 * or handleRightRequest. Each handler either answers on the new connection and closes it, or parks
 * it as leftClient or rightClient until the other side sends something to forward. A right request
 * that arrives while no left is parked is kept in savedRightRequest and delivered later. After an
 * interrupt, later requests from either side are answered with an interruption.
 */
namespace com.alrerel.mcm.ScriptManager
{
    using System;
    using System.Net.Sockets;

    using com.alrerel.mcm.ScriptManagerClientCommon;
    using com.alrerel.mcm.ScriptManagerCompiledCommon;
    using System.Threading;

    public class ProcessPair
    {
        #region DATA

        #region COMMUNICATION DATA
        /// <summary>
        /// Parked connection of a left waiting for the right's next action. While it is non-null,
        /// handleLeftRequest refuses a second left with an error.
        /// </summary>
        TcpClient leftClient;
        /// <summary>
        /// Parked connection of a right waiting for the left's reply; it is moved into newClient
        /// when a saved right request is replayed.
        /// </summary>
        TcpClient rightClient;
        /// <summary>
        /// Connection of the request now being handled; handler paths reply on it and close it, or
        /// move it into a parked field.
        /// </summary>
        TcpClient newClient;
        NetworkStream leftStream;
        NetworkStream rightStream;
        NetworkStream newStream;

        public TcpClient NewClient
        {
            get { return newClient; }
            set { newClient = value; }
        }

        public NetworkStream NewStream
        {
            get { return newStream; }
            set { newStream = value; }
        }
        #endregion

        #region REQUESTS

        /// <summary>
        /// Set by the caller before handleLeftRequest; its SessionId also labels the interruption
        /// and acknowledgement messages in sendInterruptions.
        /// </summary>
        LeftRequestItem leftRequest;
        public LeftRequestItem LeftRequest
        {
            get { return leftRequest; }
            set { leftRequest = value; }
        }

        /// <summary>
        /// Set by the caller before handleRightRequest; the empty-action branch of
        /// handleLeftRequest overwrites it with savedRightRequest when replaying.
        /// </summary>
        RightRequestItem rightRequest;
        public RightRequestItem RightRequest
        {
            get { return rightRequest; }
            set { rightRequest = value; }
        }

        /// <summary>
        /// Right request that arrived while no left was parked; its connection sits in rightClient.
        /// It is cleared when a left forwards data to that right, or when it is replayed for an
        /// empty-action left.
        /// </summary>
        RightRequestItem savedRightRequest;
        #endregion

        #region PROCESSES
        /// <summary>
        /// Thread running the script; set by a spawn and cleared after an exit or exception reaches
        /// the left. An interrupt request is refused while it is null.
        /// </summary>
        Thread rightThread;
        #endregion

        /// <summary>
        /// Once sendInterruptions sets it, nothing in this class clears it, and both handlers
        /// answer each later request with an interruption.
        /// </summary>
        bool interrupted;

        /// <summary>
        /// Record which sides have been told of the interruption; the handlers return true once
        /// both are set.
        /// </summary>
        bool leftDelivered;
        bool rightDelivered;
        #endregion // DATA

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public ProcessPair()
        {
            // Clients are null..
            leftClient = null;
            rightClient = null;
            newClient = null;
            leftStream = null;
            rightStream = null;
            newStream = null;

            interrupted = false;
            leftDelivered = false;
            rightDelivered = false;
        }
        #endregion

        /// <summary>
        /// Returns the text unchanged, so error messages go out exactly as built.
        /// </summary>
        protected String formErrorMessage(String err) { return err; }

        /// <summary>
        /// Sends interruptions to both sides and acknowledges the interrupt request.
        /// </summary>
        /// <returns></returns>
        bool sendInterruptions()
        {
            // The flag is set first, so requests that arrive later from either side get an
            // interruption instead of being parked.
            interrupted = true;

            // Only a side with a parked connection is told now. A side that is not parked is told
            // when its next request arrives, through leftInterrupt or rightInterrupt.
            if (leftStream != null)
            {
                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.SessionId = leftRequest.SessionId;
                leftResponse.Action = "interruption";
                leftResponse.IsInterrupted = true;
                Serializer.serializeObject(leftStream, leftResponse);
                leftClient.Close();
                leftClient = null;
                leftStream = null;
                Logger.log("Left Interruption Sent");
                leftDelivered = true;
            }

            if (rightStream != null)
            {
                RightResponseItem rightResponse = new RightResponseItem();
                // The right message is labelled with the left request's session id, since both
                // sides belong to one session.
                rightResponse.SessionId = leftRequest.SessionId;
                rightResponse.Data = "interruption";
                rightResponse.IsInterrupted = true;
                Serializer.serializeObject(rightStream, rightResponse);
                rightClient.Close();
                rightClient = null;
                rightStream = null;
                Logger.log("Right Interruption Sent");
                rightDelivered = true;
            }

            // Send ACK
            LeftResponseItem ackResponse = new LeftResponseItem();
            // The interrupting request's own connection gets an "interrupt sent" reply and is
            // closed.
            ackResponse.SessionId = leftRequest.SessionId;
            ackResponse.Action = "interrupt sent";
            Serializer.serializeObject(newStream, ackResponse);
            newClient.Close();
            newClient = null;
            newStream = null;

            // True only if both sides have now been told. With a parked left but no parked right
            // it returns false, and the right side's next request completes the pair.
            return (leftDelivered && rightDelivered);
        }

        /// <summary>
        /// Sends an error to the left
        /// </summary>
        /// <param name="error"></param>
        void leftError(String error)
        {
            // Replies with the error on the new connection, not on a parked left, and closes it;
            // any parked left stays parked.
            LeftResponseItem errorResponse = new LeftResponseItem();
            errorResponse.SessionId = leftRequest.SessionId;
            errorResponse.Action = "";
            errorResponse.Error = formErrorMessage(error);
            Serializer.serializeObject(newStream, errorResponse);
            Logger.log("Left Error Sent: " + formErrorMessage(errorResponse.Error));
            newClient.Close();
            newClient = null;
            newStream = null;
        }

        /// <summary>
        /// Answers a right request that arrived after an interrupt on its own connection, then
        /// closes it; leftInterrupt below does the same for the left side.
        /// </summary>
        void rightInterrupt(String sessionId)
        {
            RightResponseItem rightResponse = new RightResponseItem();
            rightResponse.SessionId = sessionId;
            rightResponse.Data = "interruption";
            rightResponse.IsInterrupted = true;
            Serializer.serializeObject(newStream, rightResponse);
            newClient.Close();
            newClient = null;
            newStream = null;
            Logger.log("Right Interruption Sent");
        }

        void leftInterrupt(String sessionId)
        {
            LeftResponseItem leftResponse = new LeftResponseItem();
            leftResponse.SessionId = sessionId;
            leftResponse.Action = "interruption";
            leftResponse.IsInterrupted = true;
            Serializer.serializeObject(newStream, leftResponse);
            newClient.Close();
            newClient = null;
            newStream = null;
            Logger.log("Left Interruption Sent");
        }

        /// <summary>
        /// Replies to the current right request with an error on the new connection; rightRequest
        /// must already be set, because its SessionId labels the reply.
        /// </summary>
        void rightError(String error)
        {
            RightResponseItem errorResponse = new RightResponseItem();
            errorResponse.SessionId = rightRequest.SessionId;
            errorResponse.Data = "";
            errorResponse.Error = formErrorMessage(error);
            Serializer.serializeObject(newStream, errorResponse);
            Logger.log("Right Error Sent: " + formErrorMessage(errorResponse.Error));
            newClient.Close();
            newClient = null;
            newStream = null;
        }

        /// <summary>
        /// Copies the ten event flags from the left's request onto the message for the right, so
        /// the right receives the same hang-up, input, transfer and recognition flags the left
        /// reported.
        /// </summary>
        void transferEventFlags(LeftRequestItem from, RightResponseItem to)
        {
            to.CallerHangup = from.CallerHangup;
            to.ApplicationHangup = from.ApplicationHangup;
            to.NoCallerInput = from.NoCallerInput;
            to.NoCallerInputAbort = from.NoCallerInputAbort;
            to.InternalError = from.InternalError;
            to.ApplicationAbortTransfer = from.ApplicationAbortTransfer;
            to.PhoneTransfer = from.PhoneTransfer;
            to.BridgeCall = from.BridgeCall;
            to.NoRecognitionMatch = from.NoRecognitionMatch;
            to.NoRecognitionAbort = from.NoRecognitionAbort;
        }

        /// <summary>
        /// Starts an external process with the session id as its argument. Returns null on success;
        /// if the start fails, it logs through MetaphorBase.Error and returns an error text holding
        /// the exception and the id.
        /// </summary>
        string spawn(string path, string sessionId)
        {
            try
            {
                System.Diagnostics.Process.Start(path, sessionId);
            }
            catch(Exception ex) 
            {
                MetaphorBase.Error("Exception creating process: " + ex);
                return "Error in spawn: " + ex + ";id=" + sessionId;
            }

            return null;
        }

        /// <summary>
        /// Handles a left request.  Single-threaded execution.
        /// </summary>
        /// <returns></returns>
        public bool handleLeftRequest()
        {
            // Dispatches on leftRequest.Action. Returns true when a saved doExit or
            // reportException is delivered to the left, or when both sides have now received an
            // interruption. When a saved right request is replayed, it returns whatever
            // handleRightRequest returns; otherwise it returns false.
            Logger.log("Received left request for id " + leftRequest.SessionId);

            // Check for erroneous state
            if (leftClient != null)
            {
                // Only one left can be parked at a time; the new connection gets the error while
                // the parked left keeps waiting.
                leftError("Already a left request for " + leftRequest.SessionId);
                return false;
            }

            // After an interrupt no left is parked. The request is answered with an interruption,
            // and the pair is complete if the right side has already received one.
            if (interrupted)
            {
                leftInterrupt(leftRequest.SessionId);
                leftDelivered = true;
                return rightDelivered;
            }

            if (leftRequest.Action == Requester.VERB_END)
            {
                // A saved right request means the right acted while no left was waiting; the END
                // left receives that result now.
                if (savedRightRequest != null)
                {
                    leftClient = newClient;
                    leftStream = newStream;
                    LeftResponseItem leftResponse = new LeftResponseItem();
                    leftResponse.SessionId = savedRightRequest.SessionId;
                    // Only a saved "doExit" is passed on as such. Any other saved action is
                    // reported as "reportException", with its Data as the error text.
                    if (savedRightRequest.Action == "doExit")
                        leftResponse.Action = "doExit";
                    else
                    {
                        leftResponse.Action = "reportException";
                        leftResponse.Error = formErrorMessage(savedRightRequest.Data);
                    }
                    Serializer.serializeObject(leftStream, leftResponse);
                    Logger.log(string.Format("Right saved send to left: {0}", leftResponse.Action));
                    leftClient.Close();
                    leftClient = null;
                    leftStream = null;

                    // Send Acknowledgement
                    RightResponseItem rightResponse = new RightResponseItem();
                    // The parked right connection receives "done" and is closed, so the right's
                    // pending request is answered.
                    rightResponse.SessionId = savedRightRequest.SessionId;
                    rightResponse.Data = "done";
                    Serializer.serializeObject(rightStream, rightResponse);
                    Logger.log(string.Format("Right Sent: {0}", rightResponse.Data));
                    rightClient.Close();
                    rightStream = null;
                    rightClient = null;

                    // Clearing the thread makes a later interrupt request fail with "No right
                    // thread".
                    rightThread = null;
                    return true;
                }
                else
                {
                    // With nothing saved, the END left is parked, and the right's next action is
                    // delivered to it by handleRightRequest.
                    Logger.log("Left waiting for future right response");
                    // Save the request for future reference.  Do not reply until right_request arrives.
                    leftClient = newClient;
                    leftStream = newStream;
                    newClient = null;
                    newStream = null;
                    return false;
                }
            }

            if (leftRequest.Action == Requester.VERB_SPAWN)
            {
                Logger.log("About to process spawn");
                leftClient = newClient;
                leftStream = newStream;
                // A null map is passed to the spawner, which hands it to updateDVM; values reach
                // the script through leftRequest instead.
                DialogVariableMap dvm = null;
                Logger.log("About to create spawner");

                // Takes the class name's last dotted segment and lowercases its first letter:
                // "CompiledMetaphor.Banking" gives "banking". With no dot, LastIndexOf returns -1
                // and the whole name is used.
                int pos = leftRequest.ClassName.LastIndexOf(".");
                string current_application_name = leftRequest.ClassName.Substring(pos + 1);
                char[] chars = current_application_name.ToCharArray();
                chars[0] = chars[0].ToString().ToLower()[0];
                current_application_name = new string(chars);
                Logger.log("current_application_name in spawn is " + current_application_name);
                AssemblySpawner spawner = new AssemblySpawner(leftRequest.AssemblyPath, leftRequest.ClassName,
                    leftRequest.SessionId, dvm, leftRequest.DebugFlag, current_application_name, leftRequest);
                Logger.log("About to spawn");
                // spawnAssembly starts the script thread and returns it. The left stays parked
                // until the script's first right request is forwarded to it.
                rightThread = spawner.spawnAssembly();
                Logger.log("Just did spawn");
                newClient = null;
                newStream = null;
                return false;
            }

            if (leftRequest.Action == Requester.VERB_INTERRUPT)
            {
                // An interrupt needs a running script; rightThread is set by a spawn and cleared
                // after an exit or exception is delivered.
                if (rightThread == null)
                {
                    leftError("No right thread for " + leftRequest.SessionId);
                    return false;
                }

                return sendInterruptions();
            }

            if (leftRequest.Action == Requester.VERB_DO_TELL_NO_WAIT)
            {
                // Both forwarding branches need a parked right to answer. Without one, the left
                // gets an error and nothing is saved.
                if (rightClient == null)
                {
                    leftError("No right request for " + leftRequest.SessionId);
                    return false;
                }

                // Forward Data & forget
                RightResponseItem rightResponse = new RightResponseItem();
                // This branch forwards only the flags, the value, the multi-values and the
                // recognized goal; the branch below sends the fuller field set.
                transferEventFlags(leftRequest, rightResponse);
                rightResponse.SessionId = leftRequest.SessionId;
                rightResponse.Data = leftRequest.Value;
                rightResponse.MultiData = leftRequest.StringValues;
                rightResponse.RecognizedGoal = leftRequest.RecognizedGoal;
                Serializer.serializeObject(rightStream, rightResponse);
                Logger.log(string.Format("Left Sent to right: {0}", rightResponse.Data));
                rightClient.Close();
                rightClient = null;
                rightStream = null;
                savedRightRequest = null; // answered, so no longer pending

                // Acknowledge
                LeftResponseItem ackResponse = new LeftResponseItem();
                // Unlike the verbs below, the left is not parked but answered at once, so the
                // right's next action will be saved until another left arrives.
                ackResponse.SessionId = leftRequest.SessionId;
                ackResponse.Action = "promptAcknowledgement";
                Serializer.serializeObject(newStream, ackResponse);
                Logger.log("prompt nowait acknowledgment sent");
                newClient.Close();
                newClient = null;
                newStream = null;

                return false;
            }

            // These verbs carry the left's answer to the right's last action. The full result,
            // including N-best lists, confidences, audio, variable names and no-input/no-match
            // counts, goes to the parked right.
            if (leftRequest.Action == Requester.VERB_DO_TELL
                || leftRequest.Action == Requester.VERB_DO_RECORD
                || leftRequest.Action == Requester.VERB_DO_GET_VARIABLES
                || leftRequest.Action == Requester.VERB_DO_TRANSFER_CALL
                || leftRequest.Action == Requester.VERB_DO_CALL_BRIDGE
                || leftRequest.Action == Requester.VERB_DO_HANGUP
                || leftRequest.Action == Requester.VERB_EVENT)
            {
                if (rightClient == null)
                {
                    leftError("No right request for " + leftRequest.SessionId);
                    return false;
                }

                // Forward data & forget
                RightResponseItem rightResponse = new RightResponseItem();
                transferEventFlags(leftRequest, rightResponse);
                rightResponse.SessionId = leftRequest.SessionId;
                rightResponse.Data = leftRequest.Value;
                rightResponse.MultiData = leftRequest.StringValues;
                rightResponse.NBestStringValues = leftRequest.NBestStringValues;
                rightResponse.NBestRecognitionConfidences = leftRequest.NBestRecognitionConfidences;
                rightResponse.RecognizedGoal = leftRequest.RecognizedGoal;
                rightResponse.RecognitionConfidences = leftRequest.RecognitionConfidences;
                rightResponse.Audios = leftRequest.Audios;
                rightResponse.VariableNames = leftRequest.VariableNames;
                rightResponse.NNoInput = leftRequest.NNoInput;
                rightResponse.NNoMatch = leftRequest.NNoMatch;
                Serializer.serializeObject(rightStream, rightResponse);
                Logger.log(string.Format("Left Sent to right: {0}", rightResponse.Data));
                rightClient.Close();
                rightClient = null;
                rightStream = null;
                savedRightRequest = null; // answered, so no longer pending

                // Wait for right to reply
                leftClient = newClient;
                leftStream = newStream;
                newClient = null;
                newStream = null;
                // The exchange completes when the right's next request finds this parked left.
                return false;
            }

            // An empty left line is ok.. just a wrapper for right messaging..
            if (leftRequest.Action == "" || leftRequest.Action == null)
            {
                // The left is parked first, so the replayed right request below finds it waiting
                // and is delivered to it.
                leftClient = newClient;
                leftStream = newStream;
                newClient = null;
                newStream = null;
                if (savedRightRequest != null)
                {
                    // An action that arrived before this left: deliver it now
                    newClient = rightClient;
                    newStream = rightStream;
                    rightClient = null;
                    rightStream = null;
                    // The saved request and its parked connection are put where a fresh right
                    // request would be, and handleRightRequest processes them as if they had just
                    // arrived.
                    rightRequest = savedRightRequest;
                    savedRightRequest = null;
                    return handleRightRequest();
                }
                return false;
            }

            // Any other action is refused on the new connection, and the pair's parked state is
            // left unchanged.
            leftError("Action " + leftRequest.Action + " unrecognized; session " + leftRequest.SessionId);
            return false;
        }
        //end public bool handleLeftRequest()

        /// <summary>
        /// Handles a right request.  Single-thread execution.
        /// </summary>
        /// <returns></returns>
        public bool handleRightRequest()
        {
            // Dispatches on rightRequest.Action. Returns true when a doExit or reportException
            // reaches the left, for an unrecognized verb, or when both sides now have an
            // interruption. The response object built here serves the branches that answer the
            // right directly.
            RightResponseItem rightResponse = new RightResponseItem();
            rightResponse.SessionId = rightRequest.SessionId;

            if (interrupted)
            {
                // Answers with an interruption; the pair is complete if the left side has already
                // received one.
                rightInterrupt(rightRequest.SessionId);
                rightDelivered = true;
                return leftDelivered;
            }

            // DO_CHECK_FOR_INTERRUPT: not interrupted, so the script goes on
            if (rightRequest.Action == Requester.VERB_DO_CHECK_FOR_INTERRUPT)
            {
                // Answered at once with only the session id set, and the right is not parked.
                Serializer.serializeObject(newStream, rightResponse);
                newClient.Close();
                newClient = null;
                newStream = null;
                return false;
            }

            // DO_TELL
            if (rightRequest.Action == Requester.VERB_DO_TELL)
            {
                // With no left parked, the request is saved and its connection parked; a later END
                // or empty-action left delivers it to the left.
                if (leftClient == null)
                {
                    savedRightRequest = rightRequest;
                    Logger.log(string.Format("Right saved for left: {0}", rightRequest.Action));

                    // Be pending for next left
                    rightClient = newClient;
                    rightStream = newStream;
                    newClient = null;
                    newStream = null;
                    Logger.log("Right waiting for left with id " + rightRequest.SessionId);

                    return false;
                }

                // The prompt fields go to the parked left, which is then closed; the right's
                // connection is parked until the left answers.
                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.Action = "doTell";
                leftResponse.PROMPT = rightRequest.PROMPT;
                leftResponse.DIALOG_VARIABLE_MAP_MAP = rightRequest.DIALOG_VARIABLE_MAP_MAP;
                leftResponse.sayVariable = rightRequest.sayVariable;
                leftResponse.embeddedPromptVariables = rightRequest.embeddedPromptVariables;
                leftResponse.SessionId = rightRequest.SessionId;
                leftResponse.Current_application_name = rightRequest.Current_application_name;
                leftResponse.Main_application_name = rightRequest.Main_application_name;
                leftResponse.StackTrace = rightRequest.StackTrace;
                Serializer.serializeObject(leftStream, leftResponse);
                Logger.log(string.Format("Right Sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;

                // Now wait for left to reply..
                rightClient = newClient;
                rightStream = newStream;
                newClient = null;
                newStream = null;
                Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                return false;
            }

            // DO_TRANSFER_CALL, DO_CALL_BRIDGE and DO_HANGUP
            if (rightRequest.Action == Requester.VERB_DO_TRANSFER_CALL
                || rightRequest.Action == Requester.VERB_DO_CALL_BRIDGE
                || rightRequest.Action == Requester.VERB_DO_HANGUP)
            {
                // Same rule as DO_TELL: save and park the right when no left is waiting.
                if (leftClient == null)
                {
                    savedRightRequest = rightRequest;
                    Logger.log(string.Format("Right saved for left: {0}", rightRequest.Action));

                    // Be pending for next left
                    rightClient = newClient;
                    rightStream = newStream;
                    newClient = null;
                    newStream = null;
                    Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                    return false;
                }

                LeftResponseItem leftResponse = new LeftResponseItem();
                // The left receives the right's verb itself as its action, together with the
                // string variables.
                leftResponse.Action = rightRequest.Action;

                leftResponse.StringVars= rightRequest.StringVars;

                leftResponse.DIALOG_VARIABLE_MAP_MAP = rightRequest.DIALOG_VARIABLE_MAP_MAP;
                leftResponse.SessionId = rightRequest.SessionId;

                leftResponse.Current_application_name = rightRequest.Current_application_name;
                leftResponse.Main_application_name = rightRequest.Main_application_name;
                leftResponse.StackTrace = rightRequest.StackTrace;

                Serializer.serializeObject(leftStream, leftResponse);
                Logger.log(string.Format("Right Sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;

                // Now wait for left to reply..
                rightClient = newClient;
                rightStream = newStream;
                newClient = null;
                newStream = null;
                Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                return false;
            }

            // GET_VARIABLES
            if (rightRequest.Action == Requester.VERB_DO_GET_VARIABLES)
            {
                // Same save-and-park rule as the other waiting verbs.
                if (leftClient == null)
                {
                    savedRightRequest = rightRequest;
                    Logger.log(string.Format("Right saved for left: {0}", rightRequest.Action));

                    // Be pending for next left
                    rightClient = newClient;
                    rightStream = newStream;
                    newClient = null;
                    newStream = null;
                    Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                    return false;
                }

                // Copies the dialog, prompt index, grammar and binding variables, and the
                // barge-in, abort, background-audio and no-input/no-recognition settings to the
                // parked left.
                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.Action = rightRequest.Action;
                leftResponse.DIALOG = rightRequest.DIALOG;

                leftResponse.PromptIndex = rightRequest.PromptIndex;
                leftResponse.DIALOG_VARIABLE_MAP_MAP = rightRequest.DIALOG_VARIABLE_MAP_MAP;
                leftResponse.sayVariable = rightRequest.sayVariable;

                leftResponse.embeddedPromptVariables = rightRequest.embeddedPromptVariables;

                leftResponse.grammarVariable = rightRequest.grammarVariable;
                leftResponse.boundDialogVariable = rightRequest.boundDialogVariable;

                leftResponse.VariableCount = rightRequest.VariableCount;
                

                leftResponse.SessionId = rightRequest.SessionId;

                leftResponse.Current_application_name = rightRequest.Current_application_name;
                leftResponse.Main_application_name = rightRequest.Main_application_name;
                leftResponse.StackTrace = rightRequest.StackTrace;


                leftResponse.isBargeIn = rightRequest.isBargeIn;
                leftResponse.abortDialog = rightRequest.abortDialog;
                leftResponse.abortDialogPhoneTransfer = rightRequest.abortDialogPhoneTransfer;
                leftResponse.backgroundAudio = rightRequest.backgroundAudio;
                leftResponse.noUserInput = rightRequest.noUserInput;
                leftResponse.noRecognition = rightRequest.noRecognition;

                Serializer.serializeObject(leftStream, leftResponse);

                Logger.log(string.Format("Right Sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;
                
                // Now wait for left to reply..
                rightClient = newClient;
                rightStream = newStream;
                newClient = null;
                newStream = null;
                Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                return false;
            }

            // DO_RECORD
            if (rightRequest.Action == Requester.VERB_DO_RECORD)
            {
                // Same save-and-park rule as the other waiting verbs.
                if (leftClient == null)
                {
                    savedRightRequest = rightRequest;
                    Logger.log(string.Format("Right saved for left: {0}", rightRequest.Action));

                    // Be pending for next left
                    rightClient = newClient;
                    rightStream = newStream;
                    newClient = null;
                    newStream = null;
                    Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                    return false;
                }

                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.Action = rightRequest.Action;
                leftResponse.PROMPT = rightRequest.PROMPT;
                leftResponse.DIALOG_VARIABLE_MAP_MAP = rightRequest.DIALOG_VARIABLE_MAP_MAP;
                leftResponse.SessionId = rightRequest.SessionId;

                leftResponse.Current_application_name = rightRequest.Current_application_name;
                leftResponse.Main_application_name = rightRequest.Main_application_name;
                leftResponse.StackTrace = rightRequest.StackTrace;

                leftResponse.sayVariable = rightRequest.sayVariable;
                leftResponse.embeddedPromptVariables = rightRequest.embeddedPromptVariables;


                Serializer.serializeObject(leftStream, leftResponse);
                Logger.log(string.Format("Right Sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;

                // Now wait for left to reply..
                rightClient = newClient;
                rightStream = newStream;
                newClient = null;
                newStream = null;
                Logger.log("Right waiting for left with id " + rightRequest.SessionId);
                return false;
            }

            // DO_EXIT and REPORT_EXCEPTION
            if (rightRequest.Action == Requester.VERB_DO_EXIT
                || rightRequest.Action == Requester.VERB_REPORT_EXCEPTION)
            {
                // An exit or exception with no left parked is saved. The right's connection is
                // held and gets "done" only when a later END or empty-action left arrives.
                if (leftClient == null)
                {
                    savedRightRequest = rightRequest;
                    Logger.log(string.Format("Right saved for left: {0}", rightRequest.Action));

                    // Be pending for next left
                    rightClient = newClient;
                    rightStream = newStream;
                    newClient = null;
                    newStream = null;
                    Logger.log("Right waiting for left with id " + rightRequest.SessionId);

                    return false;
                }

                // Send result item left
                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.Current_application_name = rightRequest.Current_application_name;
                leftResponse.Main_application_name = rightRequest.Main_application_name;
                leftResponse.SessionId = rightRequest.SessionId;
                leftResponse.StackTrace = rightRequest.StackTrace;

                // Compares with the literal "doExit"; otherwise the right's Data becomes the error
                // text of a "reportException".
                if (rightRequest.Action == "doExit")
                    leftResponse.Action = "doExit";
                else
                {
                    leftResponse.Action = "reportException";
                    leftResponse.Error = formErrorMessage(rightRequest.Data);
                }

                Serializer.serializeObject(leftStream, leftResponse);
                Logger.log(string.Format("Right Sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;

                // Send Acknowledgement
                rightResponse.Data = "done";
                // Unlike the waiting verbs, the right is answered and closed here rather than
                // parked.
                Serializer.serializeObject(newStream, rightResponse);
                Logger.log(string.Format("Right Sent: {0}", rightResponse.Data));
                newClient.Close();
                newStream = null;
                newClient = null;

                // Clearing the thread makes later interrupt requests fail with "No right thread".
                rightThread = null;
                return true;
            }

            // We don't recognize this right request..
            MetaphorBase.Error("Error: right received verb " + rightRequest.Action);
            rightResponse.Data = rightRequest.Data.ToUpper();

            // Forward error to left..
            if (leftClient != null)
            {
                // A parked left receives the right's Data as its Action. With no left parked, the
                // right's reply carries an error instead.
                LeftResponseItem leftResponse = new LeftResponseItem();
                leftResponse.SessionId = rightRequest.SessionId;
                leftResponse.Action = rightRequest.Data;
                Serializer.serializeObject(leftStream, leftResponse);
                Logger.log(string.Format("Right sent to left: {0}", leftResponse.Action));
                leftClient.Close();
                leftClient = null;
                leftStream = null;
            }
            else
                rightResponse.Error = formErrorMessage("Error: no corresponding left element");

            // The right is answered and closed in both cases, and the method returns true.
            Serializer.serializeObject(newStream, rightResponse);
            Logger.log(string.Format("Right Sent: {0}", rightResponse.Data));
            newClient.Close();
            newStream = null;
            newClient = null;
            return true;
        }
        //end public bool handleRightRequest()

    }
} // namespace com.alrerel.mcm.ScriptManager
