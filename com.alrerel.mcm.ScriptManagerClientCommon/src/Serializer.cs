/*
 * Sends and receives single objects over a NetworkStream as length-prefixed SOAP messages.
 * serializeObject writes the message's byte count as a 4-byte integer, then the SOAP bytes.
 * deserializeObject reads that count, then exactly that many bytes, and rebuilds the object
 * through ItemTypesBinder. Both methods log an exception's message and stack trace before
 * rethrowing it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Net.Sockets;

namespace com.alrerel.mcm.ScriptManagerClientCommon
{
    public class Serializer
    {
        public Serializer()
        {
        }

        /// <summary>
        /// Admits only the types the request and response items carry: this library's and
        /// ScriptManagerCompiledCommon's, strings, primitives, Hashtable, ArrayList and arrays of these.
        /// </summary>
        class ItemTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType gives null when the name cannot be resolved, and that case is
                // rejected below.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type t = type;
                // Nested arrays are unwrapped so that, for example, a string[][] is judged by its
                // element type string.
                while (t != null && t.IsArray)
                    t = t.GetElementType();
                if (t == null || !(t.Assembly == typeof(Serializer).Assembly || t.Assembly == typeof(com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV).Assembly
                    || t.IsPrimitive || t == typeof(string) || t == typeof(object) || t == typeof(Hashtable) || t == typeof(ArrayList)))
                    throw new SerializationException("Type " + typeName + " is not part of a script manager message");
                return type;
            }
        }

        

        public static object deserializeObject(NetworkStream stream)
        {
            try
            {


                BinaryReader b = new BinaryReader(stream);
                // The prefix is the 4-byte count written by serializeObject through BitConverter.
                int length = b.ReadInt32();
                // ReadBytes returns fewer bytes than requested only if the stream ends early, and
                // the formatter then fails on the truncated message.
                byte[] buffer = b.ReadBytes(length);

                MemoryStream memStream = new MemoryStream(buffer);
                memStream.Seek(0, SeekOrigin.Begin);
                IFormatter formatter = new SoapFormatter();
                // The binder must be in place before Deserialize so that each type name in the
                // message is checked as it is resolved.
                formatter.Binder = new ItemTypesBinder();
                Object root = formatter.Deserialize(memStream);
                memStream.Close();
                return root;
            }
            catch (Exception ex)
            {
                com.alrerel.mcm.ScriptManagerCompiledCommon.MetaphorBase.Error("Serializer.deserializeObject received exception " + ex.Message);
                com.alrerel.mcm.ScriptManagerCompiledCommon.MetaphorBase.Error(ex.StackTrace);
                throw ex;
            }
        }
        public static void serializeObject(NetworkStream stream, Object root)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                IFormatter formatter = new SoapFormatter();

                formatter.Serialize(memStream, root);
                // The count must fit in an Int32, because the receiver reads the prefix with
                // ReadInt32.
                Int32 iSize = (Int32)memStream.Length;
                byte[] buffer = new byte[iSize];
                memStream.Seek(0, SeekOrigin.Begin);
                memStream.Read(buffer, 0, iSize);
                memStream.Close();
                byte[] length = new byte[4];
                // GetBytes on an Int32 yields exactly 4 bytes, matching the 4 bytes written next.
                length = BitConverter.GetBytes(iSize);
                stream.Write(length, 0, 4);
                stream.Write(buffer, 0, iSize);
                // Flushing pushes the prefix and body out before the caller waits for a reply.
                stream.Flush();


            }
            catch (Exception ex)
            {
                com.alrerel.mcm.ScriptManagerCompiledCommon.MetaphorBase.Error("Serializer.serializeObject received exception " + ex.Message);
                com.alrerel.mcm.ScriptManagerCompiledCommon.MetaphorBase.Error(ex.StackTrace);
                throw ex;
            }
        }

    }
}
