/*
 * Stores and reads named variables in a variable_list table, where each row is keyed by session,
 * application name and variable name, and every query runs through the DB object in mDB. Each read
 * builds a SELECT on that key and either takes a scalar or the first returned row. Each write
 * first counts the matching rows, then sends an INSERT when the count text is "0" and an UPDATE
 * otherwise. Values are kept as text: booleans as "1" or "0", numbers through ToString, and n-best
 * results in up to five value and confidence column pairs. mSessionID and mDB are public fields
 * that must be set before any call, because every query uses both.
 */
using System;
using System.Text;
using System.Data;

namespace com.alrerel.mcm.BRANELOR
{
    public class Variable
    {
        protected Interface mInterface;
        /// <summary>
        /// Session key placed in every WHERE clause and INSERT, so an instance only reads and
        /// writes rows that belong to this session.
        /// </summary>
        public string mSessionID;
        /// <summary>
        /// Rows from the most recent multi-column read. Each of those reads overwrites it before
        /// taking row 0.
        /// </summary>
        protected System.Data.DataRow[] currRows;
        /// <summary>
        /// Wrapper that every query goes through. The constructor does not set it, so it must be
        /// assigned before the first call.
        /// </summary>
        public DB mDB;
        /// <summary>
        /// Number of n-best slots. The INSERT in SetNBestValues names exactly five
        /// nbest_value/nbest_confidence pairs, so this value and that column list have to agree.
        /// </summary>
        public int MAX_NBEST = 5;

        public Variable(Interface cInterface){ mInterface = cInterface;}

        /// <summary>
        /// Doubles each single quote and each backslash before the text is placed between single
        /// quotes in a SQL literal. For example, it's becomes it''s and a\b becomes a\\b. A null
        /// input is returned as null.
        /// </summary>
        private static string EscapeSql(string text)
        {
            if (text == null)
                return null;

            return text.Replace("'","''").Replace(@"\",@"\\");
        }

        /// <summary>
        /// Returns the value_type column for the variable as a scalar string. Both names are
        /// checked for emptiness before the query is built.
        /// </summary>
        public string GetValueType(string app_name, string name)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValueType: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValueType: no variable name"));

            string query="SELECT value_type FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            return mDB.SessionExecuteScalar(query);
        }

        public void GetValueAndType(string app_name, string name, out string variable_value, out string type)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValueAndType: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValueAndType: no variable name"));

            string query="SELECT value,value_type FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            // Only row 0 is used if several rows match. With no row, both outputs become null.
            currRows=mDB.SessionExecuteSQL(query);

            // A row whose cell is NULL gives an empty string here, because DBNull.ToString()
            // returns "". So null means the row is missing, and "" means the row exists but the
            // cell is empty.
            variable_value = currRows.Length > 0 ? currRows[0]["value"].ToString() : null;
            type = currRows.Length > 0 ? currRows[0]["value_type"].ToString() : null;
        }

        public void GetValueAndAudio(string app_name, string name, out string variable_value, out string audio)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
            {
                variable_value = null;
                audio = null;
                throw(new Exception("Error: in GetValueAndAudio: no application name"));
            }

            if ((name == null) || (name.Length == 0))
            {
                variable_value = null;
                audio = null;
                throw(new Exception("Error: in GetValueAndAudio: no variable name"));
            }

            // Reads the stored value together with the audio text written by SetValueAndAudio.
            string query="SELECT value,string_value_audio FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            currRows=mDB.SessionExecuteSQL(query);

            // With no matching row, both outputs are null. A row with NULL cells gives empty
            // strings instead.
            if (currRows.Length > 0)
            {
                variable_value = currRows[0]["value"].ToString();
                audio = currRows[0]["string_value_audio"].ToString();
            }
            else
            {
                variable_value = null;
                audio = null;
            }
        }

        public void GetValueParams(string app_name, string name, out string variable_value, out string category, out string audio)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
            {
                variable_value = null;
                category = null;
                audio = null;
                throw(new Exception("Error: in GetValueParams: no application name"));
            }

            if ((name == null) || (name.Length == 0))
            {
                variable_value = null;
                category = null;
                audio = null;
                throw(new Exception("Error: in GetValueParams: no variable name"));
            }

            // Same lookup as GetValueAndAudio, with the category column added as a third output.
            string query="SELECT value,category,string_value_audio FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            currRows=mDB.SessionExecuteSQL(query);

            if (currRows.Length > 0)
            {
                variable_value = currRows[0]["value"].ToString();
                category = currRows[0]["category"].ToString();
                audio = currRows[0]["string_value_audio"].ToString();
            }
            else
            {
                variable_value = null;
                category = null;
                audio = null;
            }
        }

        public string GetStringValue(string app_name, string name)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValue: no variable name"));

            string query="SELECT value FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            // Returns the scalar result unchanged, without any conversion.
            return mDB.SessionExecuteScalar(query);
        }

        public void GetNBestValue(string app_name, string name,int index,out string variable_value, out double confidence)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetNBestValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetNBestValue: no variable name"));
            
            // index is zero-based and must be below MAX_NBEST, so with the default of 5 the
            // allowed range is 0 to 4.
            if ( (index <0) || (index >= MAX_NBEST))
                throw(new Exception("Error: in GetNBestValue: index for nbest variable is out of range"));

            // Columns are numbered from 1, so an index of 2 becomes 3 and the query reads
            // nbest_value3 and nbest_confidence3.
            index += 1;

            string query="SELECT nbest_value"+index.ToString()+
                ",nbest_confidence"+index.ToString()+
                " FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            currRows=mDB.SessionExecuteSQL(query);

            variable_value = currRows.Length > 0 ? currRows[0]["nbest_value"+index.ToString()].ToString() : null;
            string confidenceString = currRows.Length > 0 ? currRows[0]["nbest_confidence"+index.ToString()].ToString() : null;
            if (string.IsNullOrEmpty(confidenceString))
                confidence = -1.0;
            else
                confidence = Convert.ToDouble(confidenceString);
        }

        public int GetIntValue(string app_name, string name)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValue: no variable name"));

            string query="SELECT value FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            string currValue=mDB.SessionExecuteScalar(query);

            // Convert.ToInt32 turns a null string into 0 and throws FormatException on text that
            // is not an integer, such as "abc" or "2.5".
            return(Convert.ToInt32(currValue));
        }

        public double GetDoubleValue(string app_name, string name)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValue: no variable name"));

            string query="SELECT value FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            string currValue=mDB.SessionExecuteScalar(query);

            // Parses with the current culture, the same culture the double overload of SetValue
            // uses when it formats the number.
            return(Convert.ToDouble(currValue));
        }
        public bool GetBoolValue(string app_name, string name)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in GetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in GetValue: no variable name"));

            string query="SELECT value FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            string currValue=mDB.SessionExecuteScalar(query);

            // Only the exact text "1", as written by the bool overload of SetValue, counts as
            // true. Any other text, null included, gives false.
            return currValue == "1";
        }

        public void SetValue(string app_name, string name, string variable_value)
        {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in SetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in SetValue: no variable name"));

            // Escapes the value by hand with the same two replacements that EscapeSql applies.
            // variable_value must not be null, because Replace is called on it directly.
            variable_value= variable_value.Replace("'","''");
            variable_value = variable_value.Replace(@"\",@"\\");

            // Two-step upsert: count the rows for this key, insert when the count text is "0", and
            // update otherwise. A count of 2 or more still updates every matching row.
            string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            string currValue = mDB.SessionExecuteScalar(query);

            if (currValue == "0")
                    query="INSERT INTO variable_list(value,session_id,application_name,variable_name) VALUES ( '"+variable_value+"','"+EscapeSql(mSessionID)+"', '"+EscapeSql(app_name)+"', '"+EscapeSql(name)+"')";
            else
                    query="UPDATE variable_list SET value='"+variable_value+"' WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";

            mDB.SessionExecuteNonQuery(query);
        }

        public void SetValueAndAudio(string app_name, string name, string variable_value, string audio)
        {
            // With no audio, the call is passed to the plain string SetValue. On an existing row,
            // string_value_audio then keeps whatever it held before.
            if (audio == null)
                this.SetValue(app_name, name, variable_value);
            else
            {
                if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                    throw(new Exception("Error: in SetValueAndAudio: no application name"));

                if ((name == null) || (name.Length == 0))
                    throw(new Exception("Error: in SetValueAndAudio: no variable name"));

                variable_value= variable_value.Replace("'","''");
                variable_value = variable_value.Replace(@"\",@"\\");

                string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
                string currValue = mDB.SessionExecuteScalar(query);

                // Value and audio are written in the same INSERT or UPDATE statement, so both
                // change together.
                if (currValue == "0")
                        query="INSERT INTO variable_list (value,string_value_audio,session_id,application_name,variable_name) VALUES ( '"+variable_value+"','"+EscapeSql(audio)+"', '"+EscapeSql(mSessionID)+"', '"+EscapeSql(app_name)+"', '"+EscapeSql(name)+"')";
                else
                        query="UPDATE variable_list SET value='"+variable_value+"',string_value_audio='"+EscapeSql(audio)+"' WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";

                mDB.SessionExecuteNonQuery(query);
            }
        }


      /// <summary>
      /// Writes the integer's ToString text, which GetIntValue later parses back with
      /// Convert.ToInt32.
      /// </summary>
      public void SetValue(string app_name, string name, int i_value)
      {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in SetValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in SetValue: no variable name"));

            string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            string currValue = mDB.SessionExecuteScalar(query);

            if (currValue == "0")
                    query="INSERT INTO variable_list (value,session_id,application_name,variable_name) VALUES ( '"+i_value.ToString()+"' , '"+EscapeSql(mSessionID)+"' , '"+EscapeSql(app_name)+"' , '"+EscapeSql(name)+"')";
            else
                    query="UPDATE variable_list SET value='"+i_value.ToString()+"' WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            mDB.SessionExecuteNonQuery(query);
      }

      /// <summary>
      /// d_value.ToString() formats with the current culture, so the stored text matches what
      /// GetDoubleValue expects when it parses under that culture.
      /// </summary>
      public void SetValue(string app_name, string name, double d_value)
      {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in SetValue:  no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in SetValue:  no variable name"));

            string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            string currValue = mDB.SessionExecuteScalar(query);

            if (currValue == "0")
                    query="INSERT INTO variable_list (value,session_id,application_name,variable_name) VALUES ( '"+d_value.ToString()+"' , '"+EscapeSql(mSessionID)+"' , '"+EscapeSql(app_name)+"' , '"+EscapeSql(name)+"')";
            else
                    query="UPDATE variable_list SET value='"+d_value.ToString()+"' WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";

            mDB.SessionExecuteNonQuery(query);
      }

      public void SetValue(string app_name, string name, bool b_value)
      {
            if ((app_name == null) || (name.Length == 0) || (app_name.Length == 0))
                throw(new Exception("Error: in SetValue:  no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in SetValue:  no variable name"));

            // Booleans are stored as "1" or "0", which GetBoolValue compares against "1".
            string valueString = b_value ? "1" : "0";

            string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            string currValue = mDB.SessionExecuteScalar(query);

            if (currValue == "0")
                    query="INSERT INTO variable_list (value,session_id,application_name,variable_name) VALUES ( '"+valueString+"' , '"+EscapeSql(mSessionID)+"' , '"+EscapeSql(app_name)+"' , '"+EscapeSql(name)+"')";
            else
                    query="UPDATE variable_list SET value='"+valueString+"' WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";

            mDB.SessionExecuteNonQuery(query);
      }

        /// <summary>
        /// Stores n-best alternatives, each a string with a confidence. variable_value and
        /// confidence must each hold at least nbest entries, since both are indexed from 0 to
        /// nbest-1.
        /// </summary>
        public void SetNBestValues(string app_name,string name, int nbest,string[] variable_value, double[] confidence)
        {
            if (app_name == null)
                throw(new Exception("Error: in SetNBestValues:  no application name"));

            if ((name == null) || (name.Length == 0) )
                throw(new Exception("Error: in SetNBestValues:  no variable name"));

            // Zero passes this check and writes a row with nbest set to 0 and no alternatives
            // filled in.
            if (nbest < 0)
                throw(new Exception("Error: in SetNBestValues: nbest value "+nbest.ToString()+" <= 0"));

            string query = "SELECT COUNT(*) FROM variable_list WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            string currValue = mDB.SessionExecuteScalar(query);
            StringBuilder sb = new StringBuilder();

            if (currValue == "0")
            {

                // A new row is tagged with value_type 'nbest'. Its column list names all five
                // pairs, so the VALUES list must supply ten entries after nbest.
                sb.Append ("INSERT INTO variable_list (value_type,nbest,nbest_value1,nbest_confidence1,nbest_value2,nbest_confidence2,nbest_value3,nbest_confidence3,nbest_value4,nbest_confidence4,nbest_value5,nbest_confidence5,session_id,application_name,variable_name) VALUES ( 'nbest',"+nbest.ToString());
                
                for(int i=0,j=1;i<nbest;i++,j++)
                {
                    // The escaped text is written back into the caller's array. After the call,
                    // those elements hold the doubled quotes and backslashes.
                    variable_value[i]= variable_value[i].Replace("'","''");
                    variable_value[i] = variable_value[i].Replace(@"\",@"\\");
                    sb.Append(",'"+variable_value[i]+"'");
                    // Confidence is formatted with the invariant culture, so the number reaches
                    // the SQL with a decimal point even where the current culture uses a comma.
                    sb.Append(","+confidence[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                // Unused slots are padded with an empty string and 0. With nbest 2, the loop above
                // adds two pairs and this loop adds three, giving the five pairs that the column
                // list expects.
                for(int i=nbest;i<MAX_NBEST;i++)
                    sb.Append(",'',0");

                sb.Append( " , '"+EscapeSql(mSessionID)+"' , '"+EscapeSql(app_name)+"' , '"+EscapeSql(name)+"')");
            }
            else
            {
                // An existing row only has nbest and its first nbest pairs updated. Slots past
                // nbest keep their earlier contents, and value_type is left unchanged.
                sb.Append("UPDATE variable_list SET nbest=" + nbest.ToString());

                for(int i=0,j=1;i<nbest;i++,j++)
                {
                    variable_value[i]= variable_value[i].Replace("'","''");
                    variable_value[i] = variable_value[i].Replace(@"\",@"\\");
                    sb.Append(",nbest_value"+j.ToString()+"='"+variable_value[i]+"'");
                    // Column names are built from j, which runs from 1, so i = 0 writes
                    // nbest_value1 and nbest_confidence1.
                    sb.Append(",nbest_confidence"+j.ToString()+"="+confidence[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                sb.Append(" WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'");
            }
            
            mDB.SessionExecuteNonQuery(sb.ToString());
        }

        public void ClearValue(string app_name,string name)
        {
            if ((app_name == null) || (name.Length == 0) ||  (app_name.Length == 0))
                throw(new Exception("Error: in ClearValue: no application name"));

            if ((name == null) || (name.Length == 0))
                throw(new Exception("Error: in ClearValue:  no variable name"));

            // Sets value to NULL but keeps the row, so a later SetValue takes the UPDATE branch. A
            // variable with no row is left as it is, because the UPDATE matches nothing.
            string query="UPDATE variable_list SET value=null WHERE session_id='"+EscapeSql(mSessionID)+"' AND application_name='"+EscapeSql(app_name)+"' AND variable_name='"+EscapeSql(name)+"'";
            
            mDB.SessionExecuteNonQuery(query);
        }
    }
}
