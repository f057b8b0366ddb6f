/*
 * Loads a compiled script class from an assembly file, creates it by reflection and runs it on a
 * thread of its own. spawnAssembly builds the MetaphorBase instance and starts a thread on work.
 * work configures that instance from the constructor arguments and the LeftRequestItem, runs it
 * and exits it. When the script raises TransferDialogException, work loads the named application's
 * assembly and carries matching variable values over through the LeftRequestItem. It then calls
 * itself again with the new instance on the same thread, so transfers can chain.
 */
namespace com.alrerel.mcm.ScriptManager
{
    using System;
    using System.Threading;

    using com.alrerel.mcm.ScriptManagerClientCommon;
    using System.Reflection;
    using com.alrerel.mcm.ScriptManagerCompiledCommon;
    using System.Text.RegularExpressions;

    public class AssemblySpawner
    {
        /// <summary>
        /// Path of the assembly to load; work rewrites it on each dialog transfer, so a later
        /// transfer substitutes into the latest path.
        /// </summary>
        protected string assemblyPath;

        protected string className;

        protected string sessionId;

        protected MetaphorBase mb;

        protected DialogVariableMap dvm;

        protected bool debugFlag;

        /// <summary>
        /// Application name with its first letter lowercased; on a transfer, work uses it as a
        /// regular expression pattern over assemblyPath, so any regex metacharacters in it act as
        /// pattern syntax.
        /// </summary>
        protected string current_application_name;

        /// <summary>
        /// The request that started the session; during transfers its Values array is updated in
        /// place, and it is passed to each new instance's Initialize.
        /// </summary>
        protected LeftRequestItem leftRequest;

        public AssemblySpawner(string pAssemblyPath, string pClassName, string pSessionId, DialogVariableMap pDvm, 
            bool pDebugFlag, string pCurrentApplicationName, LeftRequestItem pLeftRequest)
        {
            assemblyPath = pAssemblyPath;
            className = pClassName;
            sessionId = pSessionId;
            dvm = pDvm;
            debugFlag = pDebugFlag;
            current_application_name = pCurrentApplicationName;
            leftRequest = pLeftRequest;
        }

        public void work()
        {
            try
            {
                // Configures the instance before Initialize and start are called; the callback is
                // built from the session id just assigned.
                mb.SessionId = sessionId;
                mb.Callback = new ScriptManagerCallbackInterface(mb.SessionId, mb);
                mb.DebugFlag = debugFlag;
                mb.Current_application_name = current_application_name;
                mb.updateDVM(dvm);

                mb.handleLinkedApps();
                mb.Initialize(leftRequest.Values, leftRequest.VariableNames, leftRequest.LogDBConnectionString);
                mb.start();
                mb.exit(); //Silent exit
            }
            catch (InterruptionException)
            {
                // Handled already.. Allow work() to terminate..
            }
            catch (TransferDialogException e)
            {
                // Builds two spellings of the target name. For "billing", newAppName_lower is
                // "billing" and newAppName_upper is "Billing"; both come from the same char array,
                // so only the first character differs.
                string newAppName = e.newAppName;
                char[] chars = newAppName.ToCharArray();
                chars[0] = chars[0].ToString().ToLower()[0];
                string newAppName_lower = new string(chars);
                chars[0] = chars[0].ToString().ToUpper()[0];
                string newAppName_upper = new string(chars);
                // Every match of the current name in the path is replaced. With current "banking"
                // and target "billing", "apps\banking\banking.dll" becomes
                // "apps\billing\billing.dll".
                Regex regEx = new Regex(current_application_name);
                string newAssemblyPath = regEx.Replace(assemblyPath, newAppName_lower);
                Logger.log("=== newAssemblyPath=" + newAssemblyPath);
                string newClassName = "CompiledMetaphor." + newAppName_upper;
                Logger.log("=== newClassName=" + newClassName);
                Logger.log("spawnAssembly: about to load assembly " + assemblyPath);
                object o;
                try
                {
                    Assembly assembly = Assembly.LoadFrom(newAssemblyPath);

                    Logger.log("spawnAssembly: about to get type " + newClassName);
                    Type type = assembly.GetType(newClassName);

                    Logger.log("spawnAssembly: about to create instance");
                    o = Activator.CreateInstance(type);
                }
                catch (Exception x)
                {
                    // The new application cannot be loaded: the session ends with the error, as a failing script's does
                    mb.reportException(x);
                    return;
                }

                // Name and path are switched only after the target loaded, so a failed load leaves
                // them unchanged and a later transfer substitutes into the new values.
                current_application_name = newAppName_lower;
                assemblyPath = newAssemblyPath;
                DialogVariableMap newDvm = mb.DVM;
                
                // Update dvm to preserve chained values
                for (int i = 0; i < leftRequest.Values.Length; i++)
                {
                    // For each variable the request names, the old instance's current value is
                    // copied into leftRequest.Values, so the next Initialize starts from the
                    // values reached so far. Names with no descriptor keep their earlier value,
                    // and updateDVM still receives the constructor's map.
                    string key = leftRequest.VariableNames[i];
                    SerializableDV descriptor = newDvm.getDescriptor(key);
                    if (descriptor != null)
                        leftRequest.Values[i] = descriptor.getVal();
                }
                
                mb = (MetaphorBase)o;
                // Runs the target on this same thread; each chained transfer nests one more call
                // of work.
                work();
            }
            catch (ExitException)
            {
                // ExitException ends the script through exit, the same as a normal finish.
                mb.exit(); //Silent exit
            }
            catch (System.Exception x)
            {
                // Any other failure is handed to reportException on the running instance.
                mb.reportException(x);
            }
        } // work()

        /// <summary>
        /// Loads and instantiates the configured class, then starts work on a new thread and
        /// returns that thread. Load, lookup and cast failures are thrown to the caller before any
        /// thread starts; a class name that is not found gives a null type, which
        /// Activator.CreateInstance rejects.
        /// </summary>
        public Thread spawnAssembly()
        {
            Logger.log("spawnAssembly: about to load assembly " + assemblyPath);
            Assembly assembly = Assembly.LoadFrom(assemblyPath);

            Logger.log("spawnAssembly: about to get type " + className);
            Type type = assembly.GetType(className);

            Logger.log("spawnAssembly: about to create instance");
            object o = Activator.CreateInstance(type);

            // The class needs a public parameterless constructor and must derive from
            // MetaphorBase, or this cast throws InvalidCastException.
            mb = (MetaphorBase)o;

            Thread thd = new Thread(work);

            Logger.log("spawnAssembly: about to start thread");
            thd.Start();

            return thd;
        } // end spawnAssembly()
    } // class AssemblySpawner
} // namespace com.alrerel.mcm.ScriptManager
