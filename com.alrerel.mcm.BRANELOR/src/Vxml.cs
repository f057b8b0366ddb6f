using System;
using System.Text;
using System.Data;

namespace com.alrerel.mcm.BRANELOR {
    /// <summary>
    /// Builds the VoiceXML document for each turn by filling placeholder tags such as &lt;url/&gt;,
    /// &lt;asp_url/&gt;, &lt;session_id/&gt; and &lt;language/&gt; in the string templates below.
    /// Gateway and recognizer names select between template variants.
    /// </summary>
    public class Vxml {
        #region Class Fields
        protected Interface mInterface;
        protected DataRow[] mCurrRows;
        public String mSayFromInputException;

        //Header for xml element
        protected string xml_header = "<?xml version=\"1.0\" ?>\n";

        //Header for vxml element
        protected string vxml1_header = "<vxml version=\"1.0\" xml:lang=\"<language/>\">\n";
        protected string vxml2_header = "<vxml version=\"2.0\" xml:lang=\"<language/>\" xmlns=\"http://www.w3.org/2001/vxml\">\n";

        protected string global_properties =
             "   <property name=\"fetchaudio\" value=\"<url/>/audio/<background_audio/>\"/>\n" +
             "<property name=\"fetchaudiodelay\" value=\"2s\"/>\n" +
             "<property name=\"SENSITIVITY\" value=\"0.5\"/>\n" +
             "<property name=\"SPEEDVSACCURACY\" value=\"1.0\"/>\n" +
             "<property name=\"COMPLETETIMEOUT\" value=\"0.4s\"/>\n" +
             "<property name=\"INCOMPLETETIMEOUT\" value=\"1.5s\"/>\n" +
             "<property name=\"INTERDIGITTIMEOUT\" value=\"3s\"/>\n" +
             "<var name=\"session_connect\" expr=\"'<session_connect/>'\"/>\n" +
             "<var name=\"session_id\" expr=\"'<session_id/>'\"/>\n";

        protected string vocomo_global_properties =
            "  <property name=\"com.vocomo.grammar-type\" value=\"application/grammar-xml\"/>\n" +
             "<property name=\"SENSITIVITY\" value=\"0.5\"/>\n" +
             "<property name=\"SPEEDVSACCURACY\" value=\"1.0\"/>\n" +
             "<property name=\"COMPLETETIMEOUT\" value=\"0.4s\"/>\n" +
             "<property name=\"INCOMPLETETIMEOUT\" value=\"1.5s\"/>\n" +
             "<property name=\"INTERDIGITTIMEOUT\" value=\"3s\"/>\n" +
             "<var name=\"session_connect\" expr=\"'<session_connect/>'\"/>\n" +
             "<var name=\"session_id\" expr=\"'<session_id/>'\"/>\n";

        protected string vocomo_script = "   <script>\n" +
        "<![CDATA[\n" +
        "function toIPString(obj){\n" +
        "var r = \"\";\n" +
        "var exists = false;\n" +
        "for ( i in obj ){\n" +
        "var f = obj[i];\n" +
        "if (\"function\" != (typeof f) && \"class\" != i && \"SWI_literal\" != i) {\n" +
        "exists = true;\n" +
        "r += \"+\" + i + \":\" + obj[i];\n" +
        "}\n" +
        "}\n" +
        "if (exists){\n" +
        "return r;\n" +
        "} else {\n" +
        "return \"+\" + obj;\n" +
        "}\n" +
        "}\n" +
        "]]>\n</script>\n";

        protected string grammar_caching =
                "   <property name=\"grammarmaxage\" value=\"<grammar_cache_duration/>\"/>\n" +
                "<property name=\"grammarmaxstale\" value=\"<grammar_cache_duration/>\"/>\n";

        protected string audio_caching =
                "   <property name=\"audiomaxage\" value=\"<audio_cache_duration/>\"/>\n" +
                "<property name=\"audiomaxstale\" value=\"<audio_cache_duration/>\"/>\n";


        protected string form = " <form id=\"metaphor<n/>\">\n";

        protected string fieldobject =
            "<property name=\"com.voicegenie.fieldobject\" value=\"false\"/>\n";

        protected string tts_engine = "   <property name=\"ttsengine\" value=\"<tts/>\"/>\n";
        protected string asr_engine = "\t<property name=\"asrengine\" value=\"<asr/>\"/>\n";

        protected string barge_in_off = "\t<property name=\"bargein\" value=\"false\"/>\n";
        protected string barge_in_on =
                "\t<property name=\"bargein\" value=\"true\"/>\n" +
               "\t<property name=\"bargeintype\" value=\"speech\"/>\n";

        protected string one_best_properties =
            "\t<property name=\"confidencelevel\" value=\"<confidence_level/>\"/>\n" +
            "";
        protected string nbest_properties =
               "\t<property name=\"confidencelevel\" value=\"0.1\"/>\n" +
                  "<property name=\"maxnbest\" value=\"5\"/>\n" +
               "<var name=\"in1\" expr=\"''\"/>" +
               "\t<var name=\"in2\" expr=\"''\" /> " +
               "<var name=\"in3\" expr=\"''\"/> " +
               "<var name=\"in4\" expr=\"''\"/> " +
               "<var name=\"in5\" expr=\"''\"/>\n" +
               "<var name=\"conf1\" expr=\"''\"/> " +
               "<var name=\"conf2\" expr=\"''\"/>" +
               "\t<var name=\"conf3\" expr=\"''\"/> " +
               "<var name=\"conf4\" expr=\"''\"/>" +
               "\t<var name=\"conf5\" expr=\"''\"/>\n";

        protected string envox_nbest_properties = "\t<property name=\"maxnbest\" value=\"5\"/>\n" +
               "<var name=\"in1\" expr=\"''\"/>" +
               "\t<var name=\"in2\" expr=\"''\" /> " +
               "<var name=\"in3\" expr=\"''\"/> " +
               "<var name=\"in4\" expr=\"''\"/> " +
               "<var name=\"in5\" expr=\"''\"/>\n" +
               "<var name=\"conf1\" expr=\"''\"/> " +
               "<var name=\"conf2\" expr=\"''\"/>" +
               "\t<var name=\"conf3\" expr=\"''\"/> " +
               "<var name=\"conf4\" expr=\"''\"/>" +
               "\t<var name=\"conf5\" expr=\"''\"/>\n";

        protected string field = "    <field name=\"script_request\">\n";
        protected string any_recognition_field = "    <field name=\"user_request\">\n";
        protected string block = " \t<block>\n";

        protected string older_ssml_prompt = "\t\t<prompt><say-as type=\"<category/>\"><string/></say-as></prompt>\n";
        protected string ssml_prompt = "\t\t<prompt><say-as interpret-as=\"<category/>\"><string/></say-as></prompt>\n";
        protected string prompt = "\t\t<prompt><string/></prompt>\n";
        protected string audio = "\t\t<audio src=\"<url/>/audio/<audio_file/>\">\n<string/>\n</audio>\n";
        protected string play_audio = "\t\t<audio src=\"<url/>\" volume=\"<volume/>\" fetchhint=\"<fetchhint/>\" >\n<url/>\n</audio>\n";
        protected string beep = "\t\t<audio src=\"<url/>/audio/common/beep.wav\"></audio>\n";

        protected string s_inline_grammar = "\t<grammar <grammar_attribute/>>\n" +
                    "\t<speech_grammar/>\n\t</grammar>\n\n";
        protected string voicegenie_grammar_attribute = "type=\"application/grammar-xml\" xml:lang=\"<language/>\" version=\"1.0\" root=\"<root_name/>\" mode=\"voice\" ";
        protected string grammar_attribute = "xml:lang=\"<language/>\" version=\"1.0\" root=\"<root_name/>\" mode=\"voice\"";


        protected string s_file_grammar = "\t\t<grammar xml:lang=\"<language/>\" src=\"<speech_grammar/>\"/>\n\n";
        protected string envox_s_file_grammar = "\t<property name=\"usexmlcount\" value=\"true\"/>\n\t\t<grammar xml:lang=\"<language/>\" src=\"<speech_grammar/>\"/>\n\n";
        protected string s_builtin_grammar = "\t\t<grammar xml:lang=\"<language/>\" src=\"builtin:grammar/<speech_grammar/>\" mode=\"voice\"/>\n\n";
        protected string envox_s_builtin_grammar = "\t<property name=\"usexmlcount\" value=\"true\"/>\n\t\t<grammar xml:lang=\"<language/>\" src=\"builtin:grammar/<speech_grammar/>\" mode=\"voice\"/>\n\n";

        /// <summary>
        /// Every submit posts session_connect and session_id, which come from the form-level vars
        /// in global_properties. nomatch and noinput post a flag set to '1' in place of a result.
        /// </summary>
        protected string one_best_submit = "\t\t<nomatch>\n" +
                	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
		"</nomatch> \n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +

		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"'1'\"/>\n" +
			"<var name=\"in1\" expr=\"application.lastresult$[0].interpretation\"/>\n" +
			"<var name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 conf1\"/>\n" +
		"</filled>\n" +
		"</field>\n\n";

        protected string vocomo_one_best_submit = "\t\t<nomatch>\n" +
                	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
		"</nomatch> \n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +

		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"'1'\"/>\n" +
			"<var name=\"in1\" expr=\"toIPString(application.lastresult$[0].interpretation)\"/>\n" +
			"<var name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 conf1\"/>\n" +
		"</filled>\n" +
		"</field>\n\n";

        /// <summary>
        /// nbest is the real number of results, but all five in and conf pairs are always posted.
        /// Slots with no result keep the '' they were declared with.
        /// </summary>
        protected string vocomo_nbest_submit = "\t\t<nomatch>\n" +
                	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
			"</nomatch> \n\n" +
		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +
		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"application.lastresult$.length\"/>\n" +
			"<assign name=\"in1\" expr=\"toIPString(application.lastresult$[0].interpretation)\"/>\n" +
			"<assign name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<if cond=\"application.lastresult$.length > 1\">\n" +
			"<assign name=\"in2\" expr=\"toIPString(application.lastresult$[1].interpretation)\"/>\n" +
			"<assign name =\"conf2\" expr=\"application.lastresult$[1].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 2\">\n" +
			"<assign name=\"in3\" expr=\"toIPString(application.lastresult$[2].interpretation)\"/>\n" +
			"<assign name =\"conf3\" expr=\"application.lastresult$[2].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 3\">\n" +
			"<assign name=\"in4\" expr=\"toIPString(application.lastresult$[3].interpretation)\"/>\n" +
			"<assign name =\"conf4\" expr=\"application.lastresult$[3].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 4\">\n" +
			"<assign name=\"in5\" expr=\"toIPString(application.lastresult$[4].interpretation)\"/>\n" +
			"<assign name =\"conf5\" expr=\"application.lastresult$[4].confidence\"/>\n" +
			"</if>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 in2 in3 in4 in5 conf1 conf2 conf3 conf4 conf5\"/>\n" +
			"</filled>\n" +
		"</field>\n\n";

        /// <summary>
        /// Reads the field value script_request directly, not lastresult$ interpretation.
        /// </summary>
        protected string genesys_one_best_submit = "\t\t<nomatch>\n" +
                	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
		"</nomatch> \n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +

		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"'1'\"/>\n" +
			"<var name=\"in1\" expr=\"script_request\"/>\n" +
			"<var name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 conf1\"/>\n" +
		"</filled>\n" +
		"</field>\n\n";

        protected string genesys_nbest_submit = "\t\t<nomatch>\n" +
                	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
		"</nomatch> \n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +

		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"application.lastresult$.length\"/>\n" +
			"<assign name=\"in1\" expr=\"script_request\"/>\n" +
			"<assign name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<if cond=\"application.lastresult$.length > 1\">\n" +
			"<assign name=\"in2\" expr=\"application.lastresult$[1].telerainterpretation.script_request\"/>\n" +
			"<assign name =\"conf2\" expr=\"application.lastresult$[1].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 2\">\n" +
			"<assign name=\"in3\" expr=\"lastresult$[2].telerainterpretation.script_request\"/>\n" +
			"<assign name =\"conf3\" expr=\"application.lastresult$[2].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 3\">\n" +
			"<assign name=\"in4\" expr=\"lastresult$[3].telerainterpretation.script_request\"/>\n" +
			"<assign name =\"conf4\" expr=\"application.lastresult$[3].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 4\">\n" +
			"<assign name=\"in5\" expr=\"lastresult$[4].telerainterpretation.script_request\"/>\n" +
			"<assign name =\"conf5\" expr=\"application.lastresult$[4].confidence\"/>\n" +
			"</if>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 in2 in3 in4 in5 conf1 conf2 conf3 conf4 conf5\"/>\n" +
			"</filled>\n" +
		"</field>\n\n";

        protected string nbest_submit = "\t\t<nomatch>\n" +
                  	"<var name=\"no_match\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_match\"/>\n" +
		"</nomatch> \n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput> \n\n" +

		"<filled>\n" +
                        "<var name=\"nbest\" expr=\"application.lastresult$.length\"/>\n" +
			"<assign name=\"in1\" expr=\"application.lastresult$[0].interpretation\"/>\n" +
			"<assign name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<if cond=\"application.lastresult$.length > 1\">\n" +
			"<assign name=\"in2\" expr=\"application.lastresult$[1].interpretation\"/>\n" +
			"<assign name =\"conf2\" expr=\"application.lastresult$[1].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 2\">\n" +
			"<assign name=\"in3\" expr=\"application.lastresult$[2].interpretation\"/>\n" +
			"<assign name =\"conf3\" expr=\"application.lastresult$[2].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 3\">\n" +
			"<assign name=\"in4\" expr=\"application.lastresult$[3].interpretation\"/>\n" +
			"<assign name =\"conf4\" expr=\"application.lastresult$[3].confidence\"/>\n" +
			"</if>\n" +
			"<if cond=\"application.lastresult$.length > 4\">\n" +
			"<assign name=\"in5\" expr=\"application.lastresult$[4].interpretation\"/>\n" +
			"<assign name =\"conf5\" expr=\"application.lastresult$[4].confidence\"/>\n" +
			"</if>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest in1 in2 in3 in4 in5 conf1 conf2 conf3 conf4 conf5\"/>\n" +
			"</filled>\n" +
		"</field>\n\n";

        /// <summary>
        /// orient=1 lets the server tell this field's result apart from the main field's result.
        /// </summary>
        protected string orient_field = "   <field name=\"user_request\">\n" +
			"<filled>\n" +
                        "<var name=\"nbest\" expr=\"'1'\"/>\n" +
        		"<var name=\"orient\" expr=\"'1'\"/>\n" +
			"<var name=\"in1\" expr=\"application.lastresult$[0].interpretation\"/>\n" +
			"<var name =\"conf1\" expr=\"application.lastresult$[0].confidence\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id nbest orient in1 conf1\"/>\n" +
			"</filled>\n" +
		"</field>\n\n";

        /// <summary>
        /// Both filled and nomatch post script_request with confidence 1.0, so the dialog moves on
        /// whatever was heard. Only noinput is reported separately.
        /// </summary>
        protected string ignore_request = "\t\t<filled>\n" +
                        "<var name=\"conf1\" expr=\"'1.0'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id script_request conf1\"/>\n" +
		"</filled>\n\n" +

		"<noinput>\n" +
			"<var name=\"no_input\" expr=\"'1'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id no_input\"/>\n" +
		"</noinput>\n\n" +

		"<nomatch>\n" +
                        "<var name=\"conf1\" expr=\"'1.0'\"/>\n" +
			"<submit method=\"post\"\n" +
			"next=\"<asp_url/>\" \n" +
			"namelist=\"session_connect session_id script_request conf1\"/>\n" +
		"</nomatch> \n\n" +

		"</field>\n";

        /// <summary>
        /// Closes the &lt;block&gt; opened for dialogs without recognition.
        /// </summary>
        protected string no_request_submit = "\t\t<submit method=\"post\"\n" +
	        "next=\"<asp_url/>\" \n" +
		"namelist=\"session_connect session_id\"/>\n" +
		"</block>\n";

        protected string disconnect_block =
            "\t<block>\n" +
            "\t\t<disconnect/>\n" +
            "\t</block>\n";

        protected string ending = " </form>\n" +
                        "</vxml>\n";

        protected string time_pause = "<break time=\"400ms\"/>\n";

        protected string voicegenie_vxml_meta = "  <meta name=\"MAINTAINER\" content=\"<interface_admin_email/>\"/>\n" +
         "<meta name=\"application\" content=\"<application_name/>\" /> \n" +
         "<property name=\"LOGLEVEL\" value=\"3\"/>\n" +
         "<property name=\"METRICSLEVEL\" value=\"3\" />\n";
        protected string vxml_meta = "  <meta name=\"application\" content=\"<application_name/>\" /> \n";

        protected string voicegenie_enable_call_logs =

        "  <property name=\"com.voicegenie.saveutterance\" value=\"true\"/>\n" +
        "  <property name=\"com.voicegenie.utterancedest\" value=\"metaphor/callrec_local\"/>\n";

        protected string envox_enable_call_logs =
        "  <property name=\"asrlogging\" value=\"true\"/>\n" +
        "<script>\n" +
	"<![CDATA[\n" +
        "envox.asrlogfilename=\"<save_utterance_file/>\";\n" +
	"]]>\n" +
	"</script>\n";

        protected string vocomo_enable_call_logs =
            "  <property name=\"com.vocomo.recordutterance\" value=\"true\"/>\n";

        protected string catch_hangup_event =
                  "  <catch event=\"telephone.disconnect.hangup\">\n" +
                "<var name=\"hang_up\" expr=\"'1'\"/>\n" +
                "<submit method=\"post\"\n" +
                "next=\"<asp_url/>\" \n" +
                "namelist=\"session_connect session_id hang_up\"/>\n" +
                "</catch>\n";

        protected string save_recorded_audio =
                 "\t\t<subdialog name=\"save_record_subdialog\" src=\"<audio_vxml_url/>\" method=\"get\" enctype=\"application/x-www-form-urlencoded\">\n" +
                        "<filled>\n" +
                        "<var name=\"audio_file_name\" expr=\"save_record_subdialog.audio_file\"/>\n" +
                                  "<submit method=\"post\"\n" +
                                  "next=\"<asp_url/>\"\n" +
                                  "namelist=\"session_connect session_id audio_file_name\"/>\n" +
                        "</filled>\n" +
                "</subdialog>\n";

        protected string stop_background_audio =
               "\t<property name=\"fetchaudiodelay\" value=\"30s\"/>\n";

        protected string call_bridge =
                "\t\t<transfer name=\"newcall\" dest=\"<destination/>\"\n" +
		"\t\t\tconnecttimeout=\"40s\" bridge=\"true\" type=\"bridge\" connectwhen=\"answered\"/>\n";

        protected string transfer_call =
                "\t\t<transfer name=\"newcall\" dest=\"<destination/>\"\n" +
		"\t\t\tconnecttimeout=\"40s\" bridge=\"false\" type=\"blind\" connectwhen=\"answered\"/>\n";

        protected string transfer_call_ECR =
             "\t<block>\n" +
             "<audio_tones/>\n" +
             "<disconnect/>\n" +
             "</block>\n";
        #endregion Class Fields

        #region MainMethods

        #region InputMethods
        public Vxml(Interface cInterface) {
            this.mInterface = cInterface;
        }

        /***********************************************************************
         *
         * This function constructs the output string to the speech server
         *
         **********************************************************************/
        public System.String SetOutput() {
            // The order of appends matches the VoiceXML structure: document properties and catch
            // handlers, then the form, the engine properties, the field or block, the prompt, the
            // grammars, the submit, then the closing tags. The final replaces fill placeholders
            // anywhere in the built text.
            string selectString = null;
            StringBuilder mOutput = new StringBuilder(this.xml_header);
            // The header ends in " ?>", so this produces <?xml version="1.0"
            // encoding="iso-8859-1"?>. Only these four languages get an explicit encoding.
            if (mInterface.mDefaultLanguage == "fr-CA" || mInterface.mDefaultLanguage == "fr-FR" || mInterface.mDefaultLanguage == "es-ES" || mInterface.mDefaultLanguage == "es-MX")
                mOutput.Replace("?>", "encoding=\"iso-8859-1\"?>");

            //Continue the vxml header
            if (mInterface.mSpeechInterfaceType == "vxml2")
                mOutput.Append(this.vxml2_header);
            else if (mInterface.mSpeechInterfaceType == "vxml1")
                mOutput.Append(this.vxml1_header);
            else
                throw (new System.Exception("Error: specific interface type not supported"));

            // At this point only the header is in the builder, so only the vxml element's language
            // is filled here.
            mOutput.Replace("<language/>", mInterface.mDefaultLanguage);

            // add in neccesary data
            if (mInterface.mDialogDone == true) {
                selectString = form;
                selectString = selectString.Replace("<n/>", mInterface.mSessionTurn.ToString());
                mOutput.Append(selectString);

                //Add optional prompt to the output stream
                if (mSayFromInputException != null && mSayFromInputException.Length > 0) {
                    mOutput.Append(this.block);
                    selectString = this.prompt;
                    selectString = selectString.Replace("<string/>", mSayFromInputException);
                    mOutput.Append(selectString);
                    mOutput.Append("</block>");
                }

                // The done path returns here, so <url/>, <session_connect/> and <session_id/> are
                // never replaced on this path. None of the templates it appends contain them.
                mOutput.Replace("<asp_url/>", mInterface.mASP_URL);
                mOutput.Append("<!-- normal hangup -->\n");
                mOutput.Append(disconnect_block);
                mOutput.Append(ending);
                return mOutput.ToString();
            } //if (mInterface.mDialogDone == true)
            // these stay on all the time
            String gs = null;
            if (mInterface.mVoiceGatewayServer == "vocomo") {
                gs = vocomo_global_properties;
                //This method will find the background compilers although they are unneccesary
                if (mInterface.mRecognitionExists)
                    gs += vocomo_script;
            } else
                gs = global_properties;
            //Add in the background audio file for Fetchaudio.
            //This url for fetchaudio for the current project.
            string tempKey = null;
            string tempValue;
            //if previously overwritten
            if (mInterface.mResponse.backgroundAudio != null)
                tempKey = mInterface.mResponse.backgroundAudio.getVal();
            else //get original if still there
                mInterface.mVariable.GetValueAndAudio(mInterface.mCurrentApplicationName, "background_audio", out tempValue, out tempKey);
            if (tempKey != null && tempKey.Length > 0)
                gs = gs.Replace("<background_audio/>", tempKey);
            else
                gs = gs.Replace("<background_audio/>", "sounds/metaphor_background.wav");
            mOutput.Append(gs);

            //Find the audio cache values for the grammar and the main audio
            gs = audio_caching;
            // The first prompt's own duration wins. Otherwise -1 means use MAX_CACHE_DURATION, and
            // any other value is used as a number.
            if (mInterface.mDialog != null && mInterface.mDialog.Prompts != null && mInterface.mDialog.Prompts[0].DialogAudioCacheDuration.Length > 0)
                gs = gs.Replace("<audio_cache_duration/>", mInterface.mDialog.Prompts[0].DialogAudioCacheDuration);
            else if (mInterface.mGatewayCacheDuration == -1)
                gs = gs.Replace("<audio_cache_duration/>", mInterface.MAX_CACHE_DURATION);
            else
                gs = gs.Replace("<audio_cache_duration/>", mInterface.mGatewayCacheDuration.ToString());
            mOutput.Append(gs);

            //Setup the caching
            if (mInterface.mRecognitionExists) {
                gs = grammar_caching;
                String tempString = null;
                // The first recognition with a non-empty GrammarCacheDuration sets the value for
                // all grammars in the document.
                foreach (com.alrerel.mcm.ScriptManagerCompiledCommon.Recognition rec2 in mInterface.mDialog.FocusRecognition)
                    if (rec2.GrammarCacheDuration.Length > 0) {
                        tempString = rec2.GrammarCacheDuration; break;
                    }
                if (tempString != null && tempString.Length > 0)
                    gs = gs.Replace("<grammar_cache_duration/>", tempString);
                else if (mInterface.mGatewayCacheDuration == -1)
                    gs = gs.Replace("<grammar_cache_duration/>", mInterface.MAX_CACHE_DURATION);
                else
                    gs = gs.Replace("<grammar_cache_duration/>", mInterface.mGatewayCacheDuration.ToString());
                mOutput.Append(gs);
            } else if (mInterface.mVoiceGatewayServer == "envox") {
                gs = envox_enable_call_logs;
                string tempCount = mInterface.mSessionTurn.ToString();
                // Doubled backslashes in the C# literal put "\\" into the output. The envox script
                // then reads this as one backslash inside a JavaScript string. For session "s1" at
                // turn 3 the script gets c:\metaphor\call_logs\s1.3.vox.
                string filename = "c:\\\\metaphor\\\\call_logs\\\\" + mInterface.mSessionID + "." + tempCount + ".vox";
                gs = gs.Replace("<save_utterance_file/>", filename);
                mOutput.Append(gs);
            } //else if

            //Find Barge IN values
            if (!mInterface.mRecognitionExists || !mInterface.mResponse.isBargeIn)
                mOutput.Append(barge_in_off);
            else
                mOutput.Append(barge_in_on);

            //Add Catch to the output
            mOutput.Append(catch_hangup_event);
            selectString = form;

            // turn counter gets incremented before ASP makes the acutal output
            selectString = selectString.Replace("<n/>", mInterface.mSessionTurn.ToString());
            if (mInterface.mVoiceGatewayServer == "voicegenie")
                selectString += fieldobject;
            mOutput.Append(selectString);

            //Add in the TTS Tags
            if (mInterface.mTTSType != "default") {
                selectString = this.tts_engine;
                selectString = selectString.Replace("<tts/>", mInterface.mTTSType);
                mOutput.Append(selectString);
            } //if

            // determine the form prefix type for this dialog
            String formPrefixName = null;
            // Dialog names must contain '('. The text before it selects the form kind, for example
            // "record(x)" gives "record". A name without '(' makes Substring throw.
            int mFormNameLength = mInterface.mDialog.Name.IndexOf("(");
            formPrefixName = mInterface.mDialog.Name.Substring(0, mFormNameLength);

            // add in neccesary data
            //Recognition should always occur first
            // add in any support for simultaneous values, if nbest > number of
            // simultaneous then use nbest
            com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV sdv = null;
            if (mInterface.mRecognitionExists) {
                sdv = (com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV)mInterface.mResponse.boundDialogVariable[0];
                //Find what ASR engine to use.
                //speechworks engines
                if (mInterface.mSpeechRecognitionType == "osr1" || mInterface.mSpeechRecognitionType == "osr2" ||
                    mInterface.mSpeechRecognitionType == "osr3") {
                    //Add in the ASR engine to the output stream
                    gs = this.asr_engine;
                    gs = gs.Replace("<asr/>", "SPEECHWORKS");
                    mOutput.Append(gs);
                } else if (mInterface.mSpeechRecognitionType == "nuance") //Its Nuance
                {
                    gs = this.asr_engine;
                    gs = gs.Replace("<asr/>", "NUANCE");
                    mOutput.Append(gs);
                }
                // ignore_user_input always takes the one-best properties. Its submit is
                // ignore_request, which needs no in1..in5 or conf1..conf5 declarations.
                if (sdv.IsNBest != true || mInterface.mDialog.FocusRecognition[0].Concept == "ignore_user_input") {
                    gs = this.one_best_properties;
                    //Modify the confidence levels according to the speech engine
                    if (mInterface.mSpeechRecognitionType == "osr2" || mInterface.mSpeechRecognitionType == "osr3")
                        gs = gs.Replace("<confidence_level/>", "0.3");
                    else
                        gs = gs.Replace("<confidence_level/>", "0.5");
                    mOutput.Append(gs);
                } else if (mInterface.mVoiceGatewayServer == "envox")
                    mOutput.Append(envox_nbest_properties);
                else
                    mOutput.Append(nbest_properties);
            } else if (formPrefixName == "record" || formPrefixName == "transfercall" || formPrefixName == "callbridge") {

                //Record
                if (formPrefixName == "record") {
                    // Record uses prompt 0 in its own block, so the prompt plays before the
                    // subdialog that records.
                    mOutput.Append("\t<block>\n");
                    //The wav playback has to be before the record of course
                    //Always 0, because the optimization is not used for this case
                    int mPromptIndex = 0;
                    string mSayString = null;
                    if (mInterface.mResponse.sayVariable[mPromptIndex] != null)
                        mSayString = mInterface.mResponse.sayVariable[mPromptIndex].getVal();
                    else
                        mSayString = mInterface.mDialog.Prompts[mPromptIndex].Say;
                    mOutput.Append(ProcessVXMLResponse(mPromptIndex, mSayString, mInterface.mDialog.Prompts[mPromptIndex].SayAudio));
                    mOutput.Append("\t</block>\n");
                    selectString = this.save_recorded_audio;
                    selectString = selectString.Replace("<audio_vxml_url/>", mInterface.mSaveUtteranceVXMLUrl);
                    selectString = selectString.Replace("<asp_url/>", mInterface.mASP_URL);
                    mOutput.Append(selectString);
                    mOutput.Append(ending);
                } else {
                    // The 30s fetchaudiodelay is set inside the form. It replaces the 2s document
                    // value set in global_properties.
                    mOutput.Append(this.stop_background_audio);

                    //Transfer call
                    if (formPrefixName == "transfercall") {
                        // The outcome is set before the output is built. Hangup later matches this
                        // exact string to choose its comment and to decide whether to add a
                        // session turn.
                        mInterface.mCallOutcome = "application abort transferred";
                        mInterface.mLog.SessionAnalysis();
                    } //if

                    // grab number from value assigned in ProcessVXML
                    //Always string var
                    sdv = mInterface.mResponse.StringVars[0];
                    String number = sdv.getVal();
                    if (number != null && number.Length > 0) {
                        // clean up number to correct format
                        if (mInterface.mPhoneNetwork == "pstn") {
                            number = number.Replace(",", "");
                            number = number.Replace(" ", "");
                            number = number.Replace(")", "");
                            number = number.Replace("(", "");
                            number = number.Replace("-", "");
                            number = number.Replace(".", "");
                        }
                        //If dtmf out has been selected, use the corresponding xml output.
                        if (formPrefixName == "transfercall") {
                            if (mInterface.mUseECR && mInterface.mPhoneNetwork == "pstn") {
                                //Mute
                                selectString = transfer_call_ECR;
                                //This is specific to conecting to Mitel PBX
                                //conects using DTMF start, 2 and then the number.
                                //Remove the first 1 if it exists for PBX conection.
                                if (number[0] == '1') {
                                    number = number.Remove(0, 1);
                                }
                                String mDTMFToUse = "\t<audio src=\"<url/>/audio/sounds/dtmf_star.wav\"/>\n ";
                                mDTMFToUse += "\t<audio src=\"<url/>/audio/sounds/dtmf_2.wav\"/>\n";
                                for (int k = 0; k < number.Length; ++k) {
                                    mDTMFToUse += "\t<audio src=\"<url/>/audio/sounds/dtmf_" + number.Substring(k, 1) + ".wav\"/>\n";
                                }
                                selectString = selectString.Replace("<audio_tones/>", mDTMFToUse);
                            } else //Regualar IP transfer
                                selectString = transfer_call;
                        } //if
                        else //if bridge
                            selectString = call_bridge;

                        //Edit the number in (the ECR block has no destination)
                            //The SIP requires the number not to be preceded with the tel:
                            if (mInterface.mPhoneNetwork == "sip")
                                selectString = selectString.Replace("<destination/>", number);
                            else
                                selectString = selectString.Replace("<destination/>", "tel:" + number);
                    } //if
                    else //otherwise just disconnect ALWAYS SHOULD HAVE A VALID NUMBER THO
                        selectString = this.disconnect_block;

                    //Add the disonnect telephony method to the output
                    mOutput.Append(selectString);
                    //This is the closing tag for the block
                    mOutput.Append(ending);
                }

                //replace asp_url with our own generic url to our asp folder on the server
                mOutput.Replace("<asp_url/>", mInterface.mASP_URL);

                //determine speech url and session connection string and
                //put that into the mOutput as well
                mOutput.Replace("<url/>", mInterface.mSpeechUrlHome);
                mOutput.Replace("<session_connect/>", mInterface.mSessionDBConnectionString);

                //Replace in the session ID
                return mOutput.Replace("<session_id/>", mInterface.mSessionID).ToString();
            } //else record

            //All remaining cases must have a recognizer for response
            //By now all general information and general attributes have been determined
            //Setup all the recognition attributes from here down
            if (mInterface.mRecognitionExists) {
                //Find the orientation field and add it in
                if (mInterface.mDisableFlexibleDialog == false && mInterface.mDialog.DisableOrientRecognition == false) {
                    mOutput.Append(mInterface.GetOrientGrammarFromDatabase(mInterface.mCurrentApplicationName));
                }
                mOutput.Append(this.field);
            } else //We got no speech recognition
                mOutput.Append(this.block);

            //Find the say output and add it in
            //Play AUdio
            if (formPrefixName == "playaudio")
                mOutput.Append(mInterface.mDialog.Prompts[0].SayAudio[0]);
            else {
                int k = mInterface.mResponse.PromptIndex;
                string mSayString = null;
                if (mInterface.mResponse.sayVariable[k] != null)
                    mSayString = mInterface.mResponse.sayVariable[k].getVal();
                else
                    mSayString = mInterface.mDialog.Prompts[k].Say;
                mOutput.Append(this.ProcessVXMLResponse(k, mSayString, mInterface.mDialog.Prompts[k].SayAudio));
            } //else

            //here is the field for the different recognition attributes
            if (mInterface.mRecognitionExists) {
                string tempString = null;
                int mFieldCounter = 1;
                int mGrammarVarCounter = 0;
                //Add all the grammars to the output
                foreach (com.alrerel.mcm.ScriptManagerCompiledCommon.Recognition recs in mInterface.mDialog.FocusRecognition) {
                    //Find the proper grammar
                    String currGrammar = null;
                    //There are two cases where grammar comes from session variable
                    //or literal has been overridden
                    if (recs.GrammarVariable != null && recs.GrammarVariable.Length > 0) {
                        com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV gdv = mInterface.mResponse.grammarVariable[mGrammarVarCounter];
                        currGrammar = gdv.getVal();
                    } else
                        currGrammar = recs.Grammar;
                    //If its a special case of ignore_user_input
                    if (mInterface.mDialog.FocusRecognition[0].Concept == "ignore_user_input") {
                        //put in empty inline grammar
                        tempString = this.s_inline_grammar;
                        // ignore_user_input replaces every grammar with a single-item inline rule.
                        // Its submit then accepts any result.
                        tempString = tempString.Replace("<speech_grammar/>", "<rule id=\"ROOT1\" scope=\"public\"><item>x</item></rule>");
                    } //If the grammar is just a URL then handle file grammars and the other builtin grammars differently
                    else if (recs.GrammarType == "file") {
                        //This boolean properties mean the grammar with the correct prefix.
                        //Use alternative for envox
                        if (mInterface.mVoiceGatewayServer == "envox")
                            tempString = this.envox_s_file_grammar;
                        else
                            tempString = this.s_file_grammar;

                        //Use path resolution for internal grammars
                        //It should always be used if its an internal grammar.
                        if (currGrammar[0] == '/') {
                            //We know at this point that the grammar will be an internal grammar
                            string path = mInterface.mSpeechUrlHome + "/grammars/";
                            //Alternate language or default language
                            if (recs.Language != null &&
                                recs.Language.Length > 0 && recs.Language != "default")
                                path += recs.Language;
                            else
                                path += mInterface.mDefaultLanguage;
                            //Use recognition type if osr2,osr3 or nuance vxml to prefix the grammar
                            if (mInterface.mSpeechRecognitionType == "osr2" || mInterface.mSpeechRecognitionType == "osr3")
                                path += "/OSR2";
                            else if (mInterface.mSpeechRecognitionType == "jsgf")
                                path += "/JSGF";
                            else if (mInterface.mSpeechRecognitionType == "lumenvox")
                                path += "/Lumenvox";
                            else
                                path += "/VXML";
                            tempString = tempString.Replace("<speech_grammar/>", path + currGrammar);
                        } else
                            tempString = tempString.Replace("<speech_grammar/>", currGrammar);
                    } else if (recs.GrammarType == "inline")
                        //No need to alter inline grammars at all
                        tempString = currGrammar;
                    else if (recs.GrammarType == "builtin") {
                        //Use alternative for envox
                        if (mInterface.mVoiceGatewayServer == "envox")
                            tempString = this.envox_s_builtin_grammar;
                        else
                            tempString = this.s_builtin_grammar;
                        //Setup builtin dtmf
                        //Search to see if it is a dtmf builtin digits grammer, the START of the string is dtmf
                        int mIndex = currGrammar.IndexOf("dtmf");
                        // Only a grammar name that starts with "dtmf" switches to DTMF. For
                        // example "dtmf?length=4" becomes src="builtin:dtmf/digits?length=4" with
                        // mode="dtmf". The template is edited before <speech_grammar/> is filled,
                        // so the grammar name itself is not rewritten by these two replaces.
                        if (mIndex == 0) {
                            currGrammar = currGrammar.Replace("dtmf", "digits");
                            tempString = tempString.Replace("mode=\"voice\"", "mode=\"dtmf\"");
                            tempString = tempString.Replace("builtin:grammar", "builtin:dtmf");
                        } //if
                        tempString = tempString.Replace("<speech_grammar/>", currGrammar);
                    } else if (recs.GrammarType == "literal") {
                        //Handle literal grammar
                        //Literal grammars need to be converted
                        tempString = this.s_inline_grammar;
                        String mAppend = "\t<rule id=\"<root_name/>\" scope=\"public\">\n";
                        mAppend += "\t\t<one-of>\n";
                        int mLower = 0;
                        int mCounter;
                        do {
                            //Find each limiter
                            mCounter = currGrammar.IndexOf("\n", mLower);
                            if (mCounter >= 1) {
                                string mTempString = currGrammar.Substring(mLower, mCounter - mLower);
                                mAppend += "\t\t\t<item>" + mTempString + "</item>\n";
                                mLower = mCounter + 1;
                            } else {
                                if (mLower < currGrammar.Length) {
                                    string mTempString = currGrammar.Substring(mLower, currGrammar.Length - mLower);
                                    mAppend += "\t\t\t<item>" + mTempString + "</item>\n";
                                    mCounter = -1;
                                }//if
                            }//else
                        } while (mCounter >= 1);
                        mAppend += "\t\t</one-of>\n" +
                        "\t\t</rule>\n";
                        tempString = tempString.Replace("<speech_grammar/>", mAppend);
                    } else if (recs.GrammarType == "tag") {
                        //Handle literal grammar
                        //Literal grammars need to be converted, add in tag info as well
                        tempString = this.s_inline_grammar;
                        String mAppend = "\t<rule id=\"<root_name/>\" scope=\"public\">\n";
                        mAppend += "\t\t<one-of>\n";
                        int mLower = 0;
                        int mCounter;
                        // Same line splitting as the literal case, but each item also carries a
                        // tag that sets script_request to this recognition's Concept. That is the
                        // field name the one-best and n-best submits read.
                        do {
                            //Find each limiter
                            mCounter = currGrammar.IndexOf("\n", mLower);
                            if (mCounter >= 1) {
                                string mTempString = currGrammar.Substring(mLower, mCounter - mLower);
                                mAppend += "\t\t\t<item tag=\"script_request='" + recs.Concept + "';\">" +
                                    mTempString + "</item>\n";
                                mLower = mCounter + 1;
                            } else {
                                if (mLower < currGrammar.Length) {
                                    string mTempString = currGrammar.Substring(mLower, currGrammar.Length - mLower);
                                    mAppend += "\t\t\t<item tag=\"script_request='" + recs.Concept + "';\">" +
                                        mTempString + "</item>\n";
                                    mCounter = -1;
                                }//if
                            }//else
                        } while (mCounter >= 1);
                        mAppend += "\t\t</one-of>\n" +
                        "\t\t</rule>\n";
                        tempString = tempString.Replace("<speech_grammar/>", mAppend);
                    }//if
                    //Replace the grammar attribute to use the proper attribute
                    if (recs.GrammarType == "tag" ||
                        recs.GrammarType == "literal") {
                        //Check if its voicegenie and use that too
                        if (mInterface.mVoiceGatewayServer == "voicegenie")
                            tempString = tempString.Replace("<grammar_attribute/>", this.voicegenie_grammar_attribute);
                        else
                            tempString = tempString.Replace("<grammar_attribute/>", this.grammar_attribute);
                        //Replace the root name with a predictable one
                        tempString = tempString.Replace("<root_name/>", "ROOT" +
                            mFieldCounter.ToString());
                        ++mFieldCounter;
                    }//if

                    // determine language attribute (can be interface language, or alternate specified in app
                    if (recs.Language.Length == 0 || recs.Language == "default")
                        tempString = tempString.Replace("<language/>", this.mInterface.mDefaultLanguage);
                    else
                        tempString = tempString.Replace("<language/>", recs.Language);
                    mOutput.Append(tempString);
                    // Counts every recognition, not only those that use a grammar variable.
                    // grammarVariable is therefore indexed by position in FocusRecognition.
                    ++mGrammarVarCounter;
                }//Grammar Foreach
                if (mInterface.mDialog.FocusRecognition[0].Concept == "ignore_user_input") {
                    selectString = this.ignore_request;
                    string tempString2 = null;
                    mInterface.mVariable.GetValueAndAudio(mInterface.mCurrentApplicationName, "no_user_input", out tempString2, out tempString);
                    selectString = selectString.Replace("<audio_file/>", tempString);
                    selectString = selectString.Replace("<string/>", tempString2);
                    mOutput.Append(selectString);
                } else {
                    //Now insert the submit
                    if (!sdv.IsNBest) {
                        if (mInterface.mVoiceGatewayServer == "genesys")
                            selectString = this.genesys_one_best_submit;
                        else if (mInterface.mVoiceGatewayServer == "vocomo")
                            selectString = this.vocomo_one_best_submit;
                        else
                            selectString = this.one_best_submit;
                    } else {
                        if (mInterface.mVoiceGatewayServer == "genesys")
                            selectString = this.genesys_nbest_submit;
                        else if (mInterface.mVoiceGatewayServer == "vocomo")
                            selectString = this.vocomo_nbest_submit;
                        else
                            selectString = this.nbest_submit;
                    }
                    //"abortDialog" variables are specific system setting for No Match error case
                    string mAbortString = null;
                    string mRawAudio = null;
                    if (mInterface.mResponse.abortDialog != null) {
                        mAbortString = mInterface.mResponse.abortDialog.getVal();
                        mRawAudio = mInterface.mResponse.abortDialog.getStringValueAudio();
                    }
                    if (mRawAudio != null && mRawAudio.Length > 0)
                        selectString = selectString.Replace("<audio_file1/>", mRawAudio);
                    else
                        selectString = selectString.Replace("<audio_file1/>", "");
                    if (mAbortString != null && mAbortString.Length > 0)
                        selectString = selectString.Replace("<string1/>", mAbortString);
                    else
                        selectString = selectString.Replace("<string1/>", "");

                    //mInterface.mNoUserInputDialog contains the no match (audio and text) answer
                    //Add in the Audio File
                    string mNoUserTempString = null;
                    mInterface.mVariable.GetValueAndAudio(mInterface.mCurrentApplicationName, "no_user_input", out mNoUserTempString, out tempString);

                    // With no audio, the whole src attribute is removed, not only the placeholder.
                    if (tempString != null && tempString.Length > 0)
                        selectString = selectString.Replace("<audio_file2/>", tempString);
                    else
                        selectString = selectString.Replace(" src=\"<url/>/audio/<audio_file2/>\"", "");

                    //Add in the String to speak
                    selectString = selectString.Replace("<string2/>", mNoUserTempString);

                    mOutput.Append(selectString);
                }//else its not ignore user input
            } else //Add in the user_response form if not a recognition active dialog and the ignore input state is turned off
                mOutput.Append(this.no_request_submit);

            //Send in the Orience Text form if all the preceding conditions are right
            if (mInterface.mRecognitionExists) {
                //Find the orientation flag and don't send it if any of these conditions occur
                if (mInterface.mDisableFlexibleDialog == false && mInterface.mDialog.DisableOrientRecognition == false)
                    mOutput.Append(orient_field);
            }

            //Close the form
            mOutput.Append(this.ending);

            //replace asp_url with our own generic url to our asp folder on the server
            mOutput.Replace("<asp_url/>", this.mInterface.mASP_URL);

            //determine speech url and session connection string and
            //put that into the mOutput as well
            mOutput.Replace("<url/>", mInterface.mSpeechUrlHome);
            mOutput.Replace("<session_connect/>", this.mInterface.mSessionDBConnectionString);

            //Replace in the session ID
            return mOutput.Replace("<session_id/>", mInterface.mSessionID).ToString();

        }//Setoutput
        #endregion InputMethods

        #region OtherMethods
        /***********************************************************************
         * 
         * This method handles the VXML Response, decides if it is a literal or
         * a functional call and evaluates for a return then checks if the
         * end quote or the end parenthesis are present
         * 
         * It has been modified to handle N-Best properties as well. All of the
         * necessary n-best values are passed by value
         * 
         ***********************************************************************/
        private string ProcessVXMLResponse(int i_prompt, String RawResponse, string[] audio_list) {
            //string RawResponse must be trimmed by call method
            string tempResponse;
            string variableValue;
            string mAudioString = null;
            int mResponseLower = 0;
            int audioIndex = 0;

            // RawResponse must not be null; Trim would throw. If no text token is found, the
            // method returns null, which appends nothing to a StringBuilder.
            RawResponse = RawResponse.Trim();
            String returnString = null;
            //If forward slashes occur during evaluation, then its a SSML Tag

            char[] delimiters = "|()".ToCharArray();
            bool isEmbedded = false;

            // Tokens splits on '|', '(' and ')' and returns each delimiter as its own token. The
            // loop ends at the first empty token.
            Tokens text_tokens = new Tokens(RawResponse, mResponseLower, delimiters);
            int mCounter = 0;
            do {
                tempResponse = text_tokens.GetToken();
                if (tempResponse.Length > 0 && tempResponse.Trim().Length == 0) {
                }//Do nothing, ignore whitespace
                else if (tempResponse == "|") {
                    //We don't support '|' in embedded variables
                    if (isEmbedded == true)
                        throw new Exception("Error: in ProcessVXMLResponse: '|' is not allowed in a variable");
                } else if (tempResponse == "(") {
                    // Parentheses cannot nest. A second '(' before ')' throws, and so does a ')'
                    // with no open '('.
                    if (isEmbedded == true)
                        throw (new Exception("Error: in ProcessVXMLResponse: unmatched ()"));
                    isEmbedded = true;
                } else if (tempResponse == ")") {
                    if (isEmbedded == false)
                        throw (new Exception("Error: in ProcessVXMLResponse: unmatched ()"));
                    isEmbedded = false;
                } else if (tempResponse.Length > 0) {
                    //Its some other text
                    tempResponse = tempResponse.Trim();
                    if (isEmbedded == true) {
                        string category = null;
                        //If the variable contains a '.' its a single Nbest count
                        int mIndex = tempResponse.IndexOf(".");
                        // "name.k" selects alternative k of an NBestVar. k must parse as an int
                        // and must be a valid index into Values, otherwise Convert or the indexer
                        // throws. This path ignores category and audio and always speaks text.
                        if (mIndex >= 0) {
                            string variableName = tempResponse.Substring(0, mIndex);
                            mIndex++;       // consume the period
                            string indexString = tempResponse.Substring(mIndex, tempResponse.Length - mIndex);
                            int tempIndex = Convert.ToInt32(indexString);
                            //Pull the String properties up as usual
                            com.alrerel.mcm.ScriptManagerCompiledCommon.NBestVar nbv = (com.alrerel.mcm.ScriptManagerCompiledCommon.NBestVar)mInterface.mResponse.
                                                                   embeddedPromptVariables[i_prompt][mCounter++];
                            variableValue = nbv.Values[tempIndex];
                            double confidence = nbv.RecognitionConfidences[tempIndex];
                            returnString += AddVXMLPrompt(variableValue);
                            continue;
                        } //if contains a '.'
                        //Its an n-best variable, but we only need the first item in the list.
                        else {
                            //It might be an N-Best prompt too
                            com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV sdv = (com.alrerel.mcm.ScriptManagerCompiledCommon.SerializableDV) mInterface.mResponse.embeddedPromptVariables[i_prompt][mCounter++];
                            if (sdv.IsNBest) {
                                // N-best values are stored joined by '|'. Only the first
                                // alternative is spoken.
                                string[] split_string = sdv.getVal().Split('|');
                                variableValue = split_string[0];
                            } else
                                variableValue = sdv.getVal();
                            category = sdv.getCategory();
                            mAudioString = sdv.getStringValueAudio();
                        }//else If its a normal variable
                        if (mAudioString == null || mAudioString.Length == 0)
                            if (category != null && category.Length > 0)
                                returnString += AddVXMLSayAsPrompt(variableValue, category);
                            else
                                returnString += AddVXMLPrompt(variableValue);
                        else
                            returnString += AddVXMLAudio(variableValue, mAudioString);
                    }//operator
                    else if (audio_list != null && audio_list.Length > 0 &&
                        audioIndex < audio_list.Length) {
                        string audioFile = audio_list[audioIndex++];
                        if (audioFile.Length > 0) {
                            returnString += AddVXMLAudio(tempResponse, audioFile);
                        } else
                            returnString += AddVXMLPrompt(tempResponse);
                    } else
                        returnString += AddVXMLPrompt(tempResponse);
                } else //There is nothing in the response, must be only white space
                    break;
            } while (tempResponse.Length > 0);
            return returnString;
        }//ProcessVXMLResponse method

        /***********************************************************************
         * 
         * This method adds in text to the log and returns the VXML to add
         * an audio prompt to the XML generated to the speech server
         * 
         ***********************************************************************/
        private string AddVXMLAudio(string text, string local_audio_file) {
            //play audio instead
            if (local_audio_file != null && local_audio_file.Length > 0) {
                //Add in the tag
                string mOutAudio = this.audio;

                // A value starting with "http" is used as the complete src. Any other value is
                // mapped to a URL under the audio path, and <url/> is filled later by SetOutput.
                if (local_audio_file.IndexOf("http") == 0)
                    mOutAudio = mOutAudio.Replace("<url/>/audio/<audio_file/>",
                        local_audio_file);
                else {
                    string globalFileName = mInterface.GetAudioUrlFromLocalPath(local_audio_file);
                    mOutAudio = mOutAudio.Replace("<audio_file/>", globalFileName);
                } //else
                // The text inside <audio> is the fallback the gateway speaks if the file cannot be
                // played. It is logged in both cases.
                mOutAudio = mOutAudio.Replace("<string/>", text);
                this.mInterface.mLog.AddTextToLog(text);
                return mOutAudio;
            }  //else if
            else
                return AddVXMLPrompt(text);
        }//AddVXMLAudio

        /***********************************************************************
         * 
         * This method adds in text to the log and returns the VXML to add
         * a text prompt to the XML generated to the speech server
         * 
         ***********************************************************************/
        private string AddVXMLPrompt(string text) {
            this.mInterface.mLog.AddTextToLog(text);
            string mOut = prompt;
            mOut = mOut.Replace("<string/>", text);
            return mOut;
        }//AddVXMLPrompt

        /***********************************************************************
         * 
         * This method adds in text to the log and returns the VXML to add
         * a SSML prompt to the XML generated to the speech server
         * 
         ***********************************************************************/
        private string AddVXMLSayAsPrompt(string text, string category) {
            //SSML Tags, the first string will always be the tag, the second
            // the capitalization of the text.
            //Don't use the tag.
            //////special tag cases are digits, telephone and money
            //Telephone attribute has to be added.
            if (category == "telephone") {
                //For each character add in a space
                for (int i = 1; i < text.Length; text = text.Insert(i, " "), i += 2) ;
                //If less than the maximum number add in commas after 3-4-8, else 3-4-6-13
                if (text.Length >= 13)
                    text = text.Insert(5, ",");
                if (text.Length >= 20)
                    text = text.Insert(12, ",");
                if (text.Length > 21)
                    text = text.Insert(19, ",");
                return AddVXMLPrompt(text);
            }  //if
            else {
                if (category == "currency") {
                    int LastDecIndex = text.LastIndexOf(".");
                    int TextLength = text.Length;
                    // Forces exactly two decimals, and only when the text contains a '.'. "12."
                    // becomes "12.00" and "12.5" becomes "12.50". "12.345" is cut to "12.34", not
                    // rounded. Text without a '.' is left as it is.
                    if (LastDecIndex >= 0 && TextLength != (LastDecIndex + 3))
                        if (TextLength == (LastDecIndex + 1))
                            text = text + "00";
                        else if (TextLength == (LastDecIndex + 2))
                            text = text + "0";
                        else
                            text = text.Substring(0, LastDecIndex + 3);
                } //if
                this.mInterface.mLog.AddTextToLog(text);
                String mSayAs = null;
                // These gateways use the older say-as "type" attribute; all others use
                // "interpret-as".
                if (mInterface.mVoiceGatewayServer == "voicegenie"
                    || mInterface.mVoiceGatewayServer == "vocomo"
                    || mInterface.mVoiceGatewayServer == "genesys") {
                    mSayAs = this.older_ssml_prompt;
                } else {
                    mSayAs = this.ssml_prompt;
                }//else standard ssml/vxml 
                //insert the text that is supposed to be said
                mSayAs = mSayAs.Replace("<string/>", text);
                //Change formating for vocomo and vocalocity only
                if (mInterface.mVoiceGatewayServer == "vocomo" ||
                    mInterface.mVoiceGatewayServer == "vocalocity") {
                    if (category.Equals("number:digits"))
                        category = "digits";
                    if (category.Equals("number:ordinal"))
                        category = "ordinal";
                }
                mSayAs = mSayAs.Replace("<category/>", category);
                return mSayAs;
            }//else
        }//AddVXMLSayAsPrompt
        #endregion OtherMethods

        #endregion MainMethods

        #region Miscellaneous
        /***********************************************************************
         * 
         * This method handles the hangup request and just adds in the disconnect
         * tag to the output for the call, then analyzes the system
         * 
         ***********************************************************************/
        public String Hangup()
        {
            string sendHungupString = null;
            //Have Scripting Engine execute script based upon Event Hangup, only
            //techinically if we didn't slam dunk on purpose
            if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
            {
                mInterface.CallScriptManager("event", 0, false, 0, null, null, null, "caller_hangup");
                mInterface.mCallOutcome = "caller hung up";
                sendHungupString = "<!-- return from catch user hangup -->\n";
            }//If should execute event Hang up
            else if (mInterface.mCallOutcome == "completed")
            {
                sendHungupString = "<!-- return from normal agent hangup -->\n";
            }//if call outcome is completed
            else if (mInterface.mCallOutcome == "application abort transferred")
            {
                sendHungupString = "<!-- return from phone transfer hangup -->\n";
            }//if call transferred
            else if (mInterface.mCallOutcome == "caller stopped talking")
                sendHungupString = "<!-- return from agent hangup because caller stopped talking -->\n";

            //Do the session analysis if appropriate
            mInterface.mLog.SessionAnalysis();
            //Create the appropriate instances for logging.
            if ((mInterface.mCallLogType == "all" || mInterface.mCallLogType == "session_turn_level") && mInterface.mCallOutcome == "application abort transferred")
                mInterface.mLog.AddSessionTurn();

            //Generate Output
            StringBuilder mOutput = new StringBuilder(this.xml_header);
            if (mInterface.mSpeechInterfaceType == "vxml2")
                mOutput.Append(this.vxml2_header);
            else if (mInterface.mSpeechInterfaceType == "vxml1")
                mOutput.Append(this.vxml1_header);
            else
                return ("Error: specific interface type not supported");

            mOutput.Replace("<language/>", mInterface.mDefaultLanguage);

            //If its an event, send back the appropriate string
            mOutput.Append(sendHungupString);

            //Disconnect the telephone
            mOutput.Append(this.disconnect_block);
            // No form is opened, so the disconnect block sits directly in <vxml>.
            mOutput.Append("</vxml>\n");

            //Replace Session connect tags
            mOutput.Replace("<session_connect/>", mInterface.mSessionDBConnectionString);
            return mOutput.Replace("<session_id/>", mInterface.mSessionID).ToString();
        }//Hangup
        #endregion Miscellaneous

        #region SpecialCases
        /***********************************************************************
         * 
         * This method handles an error and sends back a spoken error message
         * followed by a disconnect. Then kills the application session and
         * creates error logs.
         * 
         **********************************************************************/
        public String Error(string error_description)
        {
            //Execute script stopcall now
            mInterface.CallScriptManager("event", 0, false, 0, null, null, null, "internal_error");
            if (mInterface.mCallOutcome == null || mInterface.mCallOutcome.Length == 0)
                mInterface.mCallOutcome = "internal error";
            //analyize system
            mInterface.mLog.SessionAnalysis();
            StringBuilder mOutput = new StringBuilder(this.xml_header);
            if (mInterface.mSpeechInterfaceType == "vxml2")
                mOutput.Append(this.vxml2_header);
            else if (mInterface.mSpeechInterfaceType == "vxml1")
                mOutput.Append(this.vxml1_header);
            else
                return ("Error: specific interface type not supported");
            mOutput.Replace("<language/>", mInterface.mDefaultLanguage);

            mOutput.Append(this.stop_background_audio);
            String selectString = this.form;
            // turn counter gets incremented before ASP makes the acutal output
            selectString = selectString.Replace("<n/>", mInterface.mSessionTurn.ToString());
            mOutput.Append(selectString);
            //replace asp_url with our own generic url to our asp folder on the server
            mOutput.Replace("<asp_url/>", mInterface.mASP_URL);

            //get the prompt from passed argument
            string tempPrompt = block;
            tempPrompt += this.prompt;
            // Underscores become spaces so TTS reads "db_timeout" as "db timeout".
            error_description = error_description.Replace("_", " ");
            string say = "Error in V X M L gateway. ";
            say += error_description;
            tempPrompt = tempPrompt.Replace("<string/>", say);
            mInterface.mLog.AddTextToLog(say);
            //set output to the context of the <block> element
            mOutput.Append(tempPrompt);
            mOutput.Append("</block>");
            mOutput.Append("<!-- internal error: hangup -->\n");
            mOutput.Append(disconnect_block);
            mOutput.Append(ending);
            //send output back to server
            return mOutput.ToString();
        }//Error method
        #endregion SpecialCases
    }
}
