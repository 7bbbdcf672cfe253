/*
 * Turns a short identifier into the English text shown by the user interface, and can fill the %1
 * and %2 markers in that text. On first use Translate builds a Hashtable that maps lowercase
 * identifiers to the numbers 0 to 253. It keeps that table in the shared
 * Contacts.Tables.StringTable so later calls reuse it. It then lowercases its argument, looks it
 * up and switches on the number to choose the text. Both Format overloads call Translate and then
 * replace the markers. An identifier missing from the table, or a number with no case, gives an
 * empty string instead of an exception.
 */
namespace AddressBookUi
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for Localizer.
	/// </summary>
	[Author("DorvaRex")]
	public class Localizer
	{
		/// <summary>
		/// The private constructor stops instances from being created. Every member is static, and
		/// the only state is the string table held in Contacts.Tables.
		/// </summary>
		private Localizer()
		{
		}
		/// <summary>
		/// Returns the string asocieted with the id and replaces the %1 and %2 with param1 and param2 correspondly
		/// </summary>
		public static string Format(string text, string param1, string param2) 
		{
			// Replaces every "%1" first and then every "%2", so a param1 that itself contains "%2"
			// is rewritten again by the second pass. When a parameter is null, string.Replace
			// removes the marker. An unknown identifier gives "", and "" stays "" through both
			// replacements. A null text throws inside Translate when it is lowercased.
			return Translate(text).Replace("%1", param1).Replace("%2", param2 );
		}
		/// <summary>
		/// Returns the string asocieted with the id and replaces the %1 with param1
		/// </summary>
		public static string Format(string text, string param1) 
		{
			// Only "%1" is touched, so any "%2" in the text, such as the one in
			// "au_framework_obsolete", stays literal. For example, "au_stopping_service" with "X"
			// gives "Stopping Service 'X', Please wait...". Every "%1" is replaced, not just the
			// first.
			return Translate(text).Replace("%1", param1);
		}
		/// <summary>
		/// return the string respresenting the string idetifier
		/// </summary>
		public static string Translate(string text)
		{
			//we index the strings with a hash table
			if(Contacts.Tables.StringTable == null) 
			{
				// The table is built once, on the first call, and then kept in a shared static
				// field. The capacity of 508 is twice the 254 entries added below, numbered 0 to
				// 253, and the 0.5 load factor keeps the buckets sparse.
				Hashtable table = new Hashtable(508, 0.5f);

				// Every key must be lowercase because Translate lowercases its argument before the
				// lookup, so a key with an uppercase letter could never be found. Hashtable.Add
				// throws ArgumentException on a repeated key, so a new key must be unique. Its
				// number must also have a matching case in the switch below, or lookups return "".
				table.Add("true", 0);

				table.Add("false", 1);
			
				// "btnok" (2), "ok" (122) and "bok" (151) are separate keys that all give "OK".
				// The same holds for the apply and cancel variants, so one form's wording can
				// change without affecting the others.
				table.Add("btnok", 2);
			
				table.Add("btnapply", 3);
			
				table.Add("btncancel", 4);

				//mensajes
				table.Add("hlphelpnotfound", 5);
			
				table.Add("conectionerror", 6);
			
				// Number 7's text holds a %1 marker, so Format(text, param1) fills it in.
				// Translate alone leaves "%1" in the result. Numbers 9 to 15 are fixed texts with
				// no markers.
				table.Add("httprsconnectfailure",7);
			
				table.Add("httpserveruntrusted", 8);
			
				table.Add("httpconnectfailure", 9);
			
				table.Add("httprequestcanceled", 10);
			
				table.Add("httptechnicalerror", 11);
			
				table.Add("httpinvalidresponse", 12);
			
				table.Add("httpinvaliduserpassword", 13);
			
				table.Add("httpunknowerror", 14);
			
				table.Add("httpfiletobig", 15);
			
				table.Add("playfileerror", 16);
			
				table.Add("recordfileerror", 17);


				// "frmregistration" (18), "loadingwebpage" (19) and "newcontact" (20) sit between
				// the message keys and the address book keys. Their position in the table has no
				// effect on lookup.
				table.Add("frmregistration",18);
			
				table.Add("loadingwebpage",19);
			
				table.Add("newcontact",20);
			
				//Address Book
				table.Add("frmaddressbook", 21);
			
				table.Add("mfile", 22);
			
				// "newcontact" (20), "fnewcontact" (23) and "btnnewcontact" (37) all give "New
				// Contact". Likewise "fcall" (25) and "btncall" (35) both give "Call", and
				// "fdeletecontact" and "btndeletecontact" both give "Delete Contact".
				table.Add("fnewcontact", 23);
			
				table.Add("fdeletecontact", 24);
			
				table.Add("fcall", 25);
			
				table.Add("fexit", 26);
			
				table.Add("gboxaddressinfo", 27);
			
				table.Add("lbldefault", 28);
			
				table.Add("lblnick", 29);
			
				table.Add("lblhome", 30);
			
				table.Add("lblwork", 31);
			
				table.Add("lblmobile", 32);
			
				table.Add("lblfax", 33);
			
				table.Add("lblpager", 34);
			
				table.Add("btncall", 35);
			
				table.Add("btndeletecontact", 36);
			
				table.Add("btnnewcontact", 37);
			

				//main forms
				table.Add("chkmutemic", 38);
			
				table.Add("chkmutespeaker", 39);
			
				table.Add("chkconference", 40);
			
				// "chkline1" to "chkline6" are numbered 41 to 46 in order, and their texts name
				// the keys F1 to F6 in the same order. Adding a seventh line needs both a new key
				// and a new case.
				table.Add("chkline1", 41);
			
				table.Add("chkline2", 42);
			
				table.Add("chkline3", 43);
			
				table.Add("chkline4", 44);
			
				table.Add("chkline5", 45);
			
				table.Add("chkline6", 46);
			
				table.Add("tbmicrophone", 47);
			
				table.Add("tbsilencedetectlevel", 48);

				table.Add("tbspeaker",49);
			
				table.Add("btnhangup",50);
			
				table.Add("btndial",51);
			
				table.Add("btntransfer",52);
			
				table.Add("btnphonebook",53);
			
				table.Add("btnclear",54);
			
				table.Add("btnmenu",55);
			
				table.Add("btnhelp",56);
			
				table.Add("btnminimize",57);
			
				table.Add("btnclose",58);
			
				table.Add("none",59);
			
				table.Add("blast",60);
			
				table.Add("default",61);
			
				table.Add("yournumber",62);
			
				table.Add("showform",63);

				table.Add("exit",64);

				//call responses

				table.Add("call failed: 606 not acceptable", 65);
			
				// These keys are whole lowercased messages, including the spaces, colon and
				// digits. Any letter case of "Call Failed: 408 Request Timeout" finds number 66,
				// but a different spacing or wording misses and gives "".
				table.Add("call failed: 408 request timeout", 66);

				table.Add("discoveringfirewall", 67);
			

				//login

				table.Add("loggedin", 68);
			
				// "loggedin" (68) gives the same "Enter Phone Number" text as "edialtone" (88) and
				// "edialtonedigitdialed" (89). Several login and call state keys therefore share
				// text while keeping their own numbers.
				table.Add("loginfailed", 69);
			
				table.Add("loginfailedproxy", 70);
			
				table.Add("loginfailedtimeout", 71);
			
				table.Add("loginin", 72);
			
				table.Add("loginunknown", 73);
			
				table.Add("callerid", 74);
			
				table.Add("calltimer", 75);
			
				table.Add("appname", 76);
			
				table.Add("microphonenotdefault", 77);
			
				table.Add("initialerror", 78);

				table.Add("appstart",79);
			
				table.Add("anotherinstancerunning",80);

				table.Add("lbldonotdisturb", 81);
			
				table.Add("lblautoanswer", 82);

				table.Add("errorloadapp", 83);
			
				// The "e" keys from 84 to 108 are numbered in alphabetical order. Several of them
				// share text: "epredial" and "epredialrtpready" both give "Dialing", and
				// "eincoming", "epreincoming" and "epreincomingrtpready" all give "Incoming Call".
				table.Add("eanswering", 84);
			
				table.Add("ebusy", 85);
			
				table.Add("ebusyhangingup", 86);
			
				table.Add("econnecting", 87);
			
				table.Add("edialtone", 88);
			
				table.Add("edialtonedigitdialed", 89);
			
				table.Add("eestablished", 90);
			
				table.Add("eforwarding", 91);
			
				table.Add("eforwardingtoansweringmachine",92);
			
				table.Add("ehangingup", 93);
			
				table.Add("ehungup", 94);
			
				table.Add("eincoming", 95);
			
				table.Add("eonhold", 96);
			
				table.Add("eplacingonhold", 97);
			
				table.Add("epredial", 98);
			
				table.Add("epredialrtpready", 99);
			
				table.Add("epreincoming", 100);
			
				table.Add("epreincomingrtpready", 101);
			
				table.Add("equeued", 102);
			
				table.Add("ereestablishing", 103);
			
				table.Add("ereorder", 104);
			
				table.Add("eringing", 105);
			
				table.Add("etrying", 106);
			
				table.Add("etryingsessionprogress", 107);
			
				table.Add("eunused", 108);
			
				table.Add("waitforregistration", 109);
			
				table.Add("incomingfrom", 110);
			
				table.Add("answer", 111);


				//senders

				table.Add("usernotfound", 112);
			
				table.Add("usernotautorized", 113);
			
				// "usertovoicemail" (114) and "voicemailprocessed" (115) return different fixed
				// texts. "voicemailrecordingtime" (117) ends with a space so a value can follow it
				// directly.
				table.Add("usertovoicemail", 114);
			
				table.Add("voicemailprocessed", 115);
			
				table.Add("voicemailstopped", 116);
			
				table.Add("voicemailrecordingtime", 117);
			
				table.Add("voicemailtoolow", 118);
			

				table.Add("nowritepermissions", 119);
			

				//Auto Update
			
				table.Add("au_restartneed",120);
			
				// "information", "ok", "apply", "cancel", "error" and "warning" (121 to 126) are
				// general dialog words, kept apart from the per-form button keys.
				table.Add("information", 121);
			
				table.Add("ok", 122);
			
				table.Add("apply", 123);
			
				table.Add("cancel",124);
			
				table.Add("error",125);
			
				table.Add("warning", 126);

				// "au_framework_obsolete" (127) uses %1 twice and %2 once. Format(text, a, b)
				// fills both %1 markers because string.Replace replaces every occurrence.
				table.Add("au_framework_obsolete", 127);
			
				table.Add("au_framework", 128);
			
				table.Add("au_update_file_invalid", 129);
			
				table.Add("au_downloading", 130);
			
				// "au_downloading" (130) carries one %1, and "au_downloadingplus" (131) carries %1
				// and %2. They need the one- and two-parameter Format overloads respectively.
				table.Add("au_downloadingplus", 131);
			
				table.Add("au_package_dumphd", 132);
			
				table.Add("au_uncompressing", 133);
			
				table.Add("au_uncompress_failed", 134);
			
				table.Add("au_security_validate", 135);
			
				table.Add("au_security_invalid", 136);
			
				table.Add("au_unpacking_patching", 137);
			
				table.Add("au_unpack_failed", 138);
			
				table.Add("au_unpack_rollback", 139);
			
				table.Add("continue", 140);
			
				table.Add("au_auto_update_aborted", 141);
			
				table.Add("au_update_success",142);
			
				table.Add("au_update_parcial_success", 143);
			
				// "au_service_to_stop", "au_stopping_service" and "au_stopping_service_failed"
				// (144 to 146) each carry one %1 and take the one-parameter Format.
				table.Add("au_service_to_stop", 144);
			
				table.Add("au_stopping_service", 145);
			
				table.Add("au_stopping_service_failed", 146);

				table.Add("ti_install_update", 147);
			

				//AboutBox
				table.Add("aboutsoftphone", 148);
			

				//FormPopUp
				table.Add("answercall", 149);
		

				//frmConfig
				table.Add("frmpreferences", 150);
			
				table.Add("bok",151);
			
				table.Add("bapply",152);
			
				table.Add("bcancel",153);
			
				table.Add("tabpagepersonal", 154);
			
				table.Add("tabpageaudio", 155);
			
				table.Add("tabpageapplication", 156);
			
				table.Add("tabpageabout",157);
			
				// "startsipcapture" (158) and "btnsipcapture" (160) both give "Start SIP Capture",
				// while "stopsipcapture" (159) gives "Stop SIP Capture".
				table.Add("startsipcapture",158);
			
				table.Add("stopsipcapture", 159);
			
				table.Add("btnsipcapture",160);
			

				//audio settings 
		
				table.Add("laudiosettings",161);
			
				// The audio buffering labels from 162 to 167 all end in "(ms):". The values shown
				// beside them are therefore in milliseconds.
				table.Add("lholdinjitter",162);
			
				table.Add("laudiobuffsett", 163);
			
				table.Add("lplaypanicshorten",164);
			
				table.Add("lplayincreasepanic",165);
			
				table.Add("lplayfill",166);
			
				table.Add("lplayidealbuffer",167);
			
				table.Add("lsilencesettings",168);
			
				table.Add("ctransmitsilence",169);
			
				table.Add("lmicrophonesilence",170);
			
				table.Add("lspeakersilence",171);
			
				table.Add("lkeeptransmiting",172);
			
				table.Add("lautogaincontrolsettings",173);
			
				table.Add("cusespeakeragc",174);
			
				table.Add("cusemicrophoneagc",175);
			
				table.Add("lspeakeragclevel",176);
			
				table.Add("lmicrophoneagclevel",177);
			
				table.Add("justlowercase",178);
			
				table.Add("lwindowstransparency",179);

				table.Add("lappbehavior",180);
			
				table.Add("claunchwindowsstart",181);
			
				table.Add("cstarthiddenmode",182);
			
				table.Add("cmainwindowontop",183);
			

				// The three device keys (185 to 187) sit under the "laudiodevices" heading (184).
				// "lringtone" (188) is the label for the ring tone file.
				table.Add("laudiodevices",184);
			
				table.Add("lmicrophonedevice",185);
			
				table.Add("lspeakerdevice",186);
			
				table.Add("lringingdevice",187);
			

				table.Add("lringtone",188);
			
				table.Add("laplhacolor",189);
			
				table.Add("luseraccount",190);
			
				table.Add("ldisplayname",191);
			
				table.Add("lauthuser",192);
			
				table.Add("lphonenumber",193);
			
				table.Add("lpassword",194);
			
				table.Add("lpasswordwarning",195);
			
				table.Add("lnotificationicon",196);
			
				table.Add("btnbrowse",197);
			
				// "btnbrowse" (197) and "btnbrowseringtone" (198) both give "Browse". They are
				// separate keys, so the two buttons can be relabelled independently.
				table.Add("btnbrowseringtone",198);
			
				table.Add("btnplay",199);
			
				table.Add("btnplaystop",200);
			
				table.Add("btnclearicon",201);

				table.Add("softphoneicon",202);
			
				table.Add("graphicfiles",203);
			
				table.Add("wavefiles",204);
			
				table.Add("filetobig",205);
			

				table.Add("invalidwavfile",206);
			
				// "lblproductnameversion" (207) is the only entry whose text is computed at call
				// time rather than returned as a fixed literal.
				table.Add("lblproductnameversion",207);
			
				table.Add("lblcopyright",208);
			
				table.Add("lblwarninglaw",209);
			
				table.Add("failloadaddressbook",210);
			
				table.Add("failsaveaddressbook",211);
				//Login form
				table.Add("frmlogin",212);
			
				// The login form labels (213 to 216) repeat the texts of the preference labels
				// "ldisplayname", "lauthuser" and "lpassword" (191, 192, 194). "lblphonenumber"
				// differs from "lphonenumber" only by a trailing colon.
				table.Add("lbldisplayname",213);
			
				table.Add("lblauthuser",214);
			
				table.Add("lblphonenumber",215);
			
				table.Add("lblpassword",216);
			
				table.Add("btnsignup",217);
				//recent calls
			
				table.Add("receivedcalls",218);
			
				table.Add("dialedcalls",219);
			
				table.Add("allcalls",220);
			
				// "out" (221), "in" (222) and "unknown" (223) give short prefixes ending in a
				// space, unlike "outcall", "incall" and "unknowncall" (230 to 232), which give
				// full phrases.
				table.Add("out",221);
			
				table.Add("in",222);
			
				table.Add("unknown",223);
			
				table.Add("lblcalltype",224);
			
				table.Add("lblcallerid",225);
			
				table.Add("lblcalledid",226);
			
				table.Add("lbldatetime",227);
			
				table.Add("lblestablished",228);
			
				table.Add("lblduration",229);

				//calldata

				table.Add("incall",230);
			
				table.Add("outcall",231);
			
				table.Add("unknowncall",232);
				//autoupdate

				table.Add("lupdate",233);
			
				table.Add("lnewversion",234);
			
				table.Add("linstallnow",235);
			
				table.Add("chkdontaskagain",236);
			
				table.Add("bnolater",237);
			
				table.Add("bdetailsyes",238);
			
				table.Add("bdetailsno",239);
			
				table.Add("formupdate",240);
			
				table.Add("formupdatedetails",241);
			
				table.Add("formupdateprogress",242);
			
				table.Add("lupdating",243);
			
				table.Add("gautoupdateprogress",244);
			

				//Confirm PSw
				table.Add("frmconfirmpsw",245);
				//do u have an account

				table.Add("frmdoyouhaveaccount",246);

				table.Add("lbltitle",247);
			
				table.Add("lblyes",248);
			
				table.Add("lblno",249);
			
				table.Add("lblcancel",250);
			
				// "btnyesc", "btnnoc" and "btncancelc" (251 to 253) give all-uppercase texts. They
				// are distinct from "btncancel" (4) and "cancel" (124), which give "Cancel".
				table.Add("btnyesc",251);
			
				table.Add("btnnoc",252);
			
				table.Add("btncancelc",253);

				// The table is published only after every key has been added. On a single thread,
				// a non-null field therefore always holds the full set, and later calls go
				// straight to the lookup.
				Contacts.Tables.StringTable = table;
			}

			// This is the result for an identifier that is not in the table, or one whose number
			// has no case. The method never returns null: every path returns a literal, a
			// concatenation or this empty string.
			string r = "";
			// Lowercasing makes the lookup case-insensitive, so "BtnOK" becomes "btnok", which
			// maps to 2 and gives "OK". ToLower uses the current culture, and a null text throws
			// NullReferenceException here.
			string sTxt = text.ToLower();

			// Checking Contains first avoids unboxing the null that the Hashtable indexer returns
			// for a missing key, which would throw.
			if( Contacts.Tables.StringTable.Contains(sTxt) ) 
			{
				// The values were stored as boxed ints, so the cast unboxes them. A value of any
				// other type would throw InvalidCastException.
				int i=(Int32)Contacts.Tables.StringTable[sTxt];
				// Every case returns directly, so no case falls through. A matched number never
				// reaches the final return.
				switch( i)
				{
						#region EN
					case 0:
						return "True";
					case 1:
						return "False";
					case 2:
						return "OK";
					case 3:
						return "Apply";
					case 4:
						return "Cancel";
						//mensajes
					case 5:
						return "Help File Not Found";
					case 6:
						return "Connection Error";
					case 7:
						return "Can't connect to resource server %1\r\nContact Support";
					case 8:
						return "Server does not support secure transactions,\r\nAsk your network administrator or reconfigure Softphone to use an unsecure channel.";
					case 9:
						return "Unable to connect, probably server on maintenance, try again later";
					case 10:
						return "Server canceled the request, probably for a server error, contact support";
					case 11:
						return "There is a technical error to contact the server.\r\nFor more information see Softphone.log file or contact support";
					case 12:
						return "Server returned a invalid response.\r\nFor more information see Softphone.log file or contact support";
					case 13:
						return "Wrong user or password, verify the information and try again";
					case 14:
						return "Server replied with a unknow error.\r\nFor more information see Softphone.log file or contact support";
					case 15:
						return "Voice Mail is too big, please send a smaller voice mail or contact to support.";
					case 16:
						return "Error to play file.\r\nSee Softphone.log or try again later.\r\nIf the problem persist contact support";
					case 17:
						return "Error to record voicemail.\r\nSee Softphone.log or try again later.\r\nIf the problem persist contact support";
						
					case 18:
						return "Sign Up Quavazo Softphone";
					case 19:
						return "Loading...";
					case 20:
						return "New Contact";
						
						//Address Book
					case 21:
						return "Address Book";
					case 22:
						return "File";
					case 23:
						return "New Contact";
					case 24:
						return "Delete Contact";
					case 25:
						return "Call";
					case 26:
						return "Exit";
					case 27:
						return "Profile Information";
					case 28:
						return "Default Number";
					case 29:
						return "Nick Name";
					case 30:
						return "Home";
					case 31:
						return "Work";
					case 32:
						return "Mobile";
					case 33:
						return "Fax";
					case 34:
						return "Pager";
					case 35:
						return "Call";
					case 36:
						return "Delete Contact";
					case 37:
						return "New Contact";
						//main Forms
					case 38:
						return "Mute (F12)";
					case 39:
						return "Mute";
					case 40:
						return "Conference";
					case 41:
						return "Line 1 (F1)";
					case 42:
						return "Line 2 (F2)";
					case 43:
						return "Line 3 (F3)";
					case 44:
						return "Line 4 (F4)";
					case 45:
						return "Line 5 (F5)";
					case 46:
						return "Line 6 (F6)";
					case 47:
						return "Microphone Level";
					case 48:
						return "Microphone Silence Control Level";

					case 49:
						return "Speaker Level";
					case 50:
						return "Hang Up (Esc)";
					case 51:
						return "Dial (Enter)";
					case 52:
						return "Transfer";
					case 53:
						return "Phone Book";
					case 54:
						return "Clear (Backspace)";
					case 55:
						return "Menu";
					case 56:
						return "Help";
					case 57:
						return "Minimize";
					case 58:
						return "Hide";
					case 59:
						return "None";
					case 60:
						return "Blast";
					case 61:
						return "Default";
					case 62:
						return "Your Number:";
					case 63:
						return "Show SoftPhone";
					case 64:
						return "Exit";
						
						//call responses

					case 65:
						return "Call Failed: 606 Not Acceptable or Codec Not supported";
					case 66:
						return "Call Failed: 408 Request Timeout";

					case 67:
						return "Discovering Firewall...";
						

						//login 

					case 68:
						return "Enter Phone Number";
					case 69:
						return "Could not log in";
					case 70:
						return "Awaiting proxy login information...";
					case 71:
						return "Could not log in, Timeout";
					case 72:
						return "Logging in...";
					case 73:
						return "Login Unknown";
					case 74:
						// "Caller ID: " and "Call Time: " (74, 75) end with a space, as does
						// "Click to answer " (110), so callers can append a value directly.
						return "Caller ID: ";
					case 75:
						return "Call Time: ";
					case 76:
						return "Quavazo Softphone";
					case 77:
						return "Microphone is not the Default input device, do you want to fix that?";
					case 78:
						return "If the problem persist, contact Support";
					case 79:
						return "Application Initiated";
					case 80:
						return "Another Instance is already Running";
					case 81:
						return "Do Not Disturb";
					case 82:
						return "Auto Answer";
					case 83:
						return "Error to load the application, try again or reinstall the application.";
					case 84:
						return "Answering";
					case 85:
						return "Busy";
					case 86:
						return "Hanging Up";
					case 87:
						return "Connecting";
					case 88:
						return "Enter Phone Number";
					case 89:
						return "Enter Phone Number";
					case 90:
						return "Connected";
					case 91:
						return "Forwarding";
					case 92:
						return "Forwarding";
					case 93:
						return "Hanging Up";
					case 94:
						return "Hung Up";
					case 95:
						return "Incoming Call";
					case 96:
						return "On Hold";
					case 97:
						return "Placing On Hold";
					case 98:
						return "Dialing";
					case 99:
						return "Dialing";
					case 100:
						return "Incoming Call";
					case 101:
						return "Incoming Call";
					case 102:
						return "Queued";
					case 103:
						return "Reconnecting";
					case 104:
						return "Reorder";
					case 105:
						return "Ringing...";
					case 106:
						return "Trying...";
					case 107:
						return "Trying";
					case 108:
						return "Unused";
					case 109:
						return "Wait a moment, please... Registering...";
					case 110:
						return "Click to answer ";
					case 111:
						return "Incoming call";

						
						//senders

					case 112:
						return "User Not Found";
					case 113:
						return "Not Authorized";
					case 114:
						return "Voice Mail";
					case 115:
						return "Voice Mail Sent";
					case 116:
						return "Mensaje enviado";
					case 117:
						return "Recording Time: ";
					case 118:
						return "Voice Mail was sent successful, but the volume detected was too low.\r\nPlease set you recording volume higher the next time.";
						
						//message during soft update

					case 119:
						return "SoftPhone doesn't have enough permission to write in the folder where it was installed.\r\nCheck permission with your administration and try again.\r\nIf the problem persist contact support.";
						

						
					#region AutoUpdate
					case 120:
						return "Please restart Softphone for the changes to take effect";
						
					case 121:
						return "Information";
						
					case 122:
						return "OK";
						
					case 123:
						return "Apply";
						
					case 124:
						return "Cancel";
						
					case 125:
						return "Error";
						
					case 126:
						return "Warning";
						

					case 127:
						return "Update cannot continue, Microsoft .Net Framework %1 is required.\n\nCurrent Microsoft .Net Framework version is %2.\nTo update Microsoft .Net Framework please go to http://windowsupdate.microsoft.com\nAfter install .Net Framework %1 run again Softphone update.";
						
					case 128:
						return ".Net Framework Notice";
						

					case 129:
						return "Update patch invalid, please report it to support";
						
					case 130:
						return "Downloading Softphone Update (%1)...";
						
					case 131:
						return "Downloading Softphone (%1) for (%2)...";
						
					case 132:
						return "Writing update package to HD...";
						
					case 133:
						return "Uncompressing update...";
						
					case 134:
						return "Uncompressing update failed";
						

					case 135:
						return "Checking package update security validation...";
						
					case 136:
						return "Package is not safe:  Update will not be applied";
						
					case 137:
						return "Unpacking and updating application...";
						
					case 138:
						return "Update and rollback failed:  you may need to reinstall Softphone";
						
					case 139:
						return "Update failed: Update restored to the last known good version";
						
					case 140:
						return "Continue";
						
					case 141:
						return "Autoupdate has been aborted";
						
					case 142:
						return "Update successful: press 'Continue' for the changes to take effect";

					case 143:
						return "Partial Update successful: please wait for the next update";
						
					case 144:
						return "The following service(s) needs be stopped for a while to apply the update\n\n%1\nDo you want to continue?";
						
					case 145:
						return "Stopping Service '%1', Please wait...";
						
					case 146:
						return "Stopping Service '%1' failed, update can't continue";
						

					case 147:
						return "Install New Updates";
						
					#endregion
						

					case 148:
						return "About Softphone";
						
					case 149:
						return "Answer Incoming Call";
						

					#region frmConfig
					case 150:
						return "Preferences";
					case 151:
						return "OK";
					case 152:
						return "Apply";
					case 153:
						return "Cancel";
					case 154:
						return "Personal Settings";
					case 155:
						return "Audio Settings";
					case 156:
						return "System Settings";
					case 157:
						return "About Softphone";
					case 158:
						return "Start SIP Capture";
					case 159:
						return "Stop SIP Capture";
					case 160:
						return "Start SIP Capture";
						

					//audio settings 

					case 161:
						return "Audio Settings";
					case 162:
						return "Hold In Jitter Buffer (ms):";
					case 163:
						return "Audio Buffering Settings";
					case 164:
						return "Play Panic Shorten When Audio OK for (ms):";
					case 165:
						return "Play Increase Panic When Samples Below (ms):";
					case 166:
						return "Play Panic Fill When Samples Below (ms):";
					case 167:
						return "Play Ideal Buffer Samples Fill (ms):";
					case 168:
						return "Silence Settings";
					case 169:
						return "Transmit Silence";
					case 170:
						return "Microphone Silence Detection Level:";
					case 171:
						return "Speaker Silence Detection Level:";
					case 172:
						return "Keep Transmiting After Silence(ms):";
					case 173:
						return "Auto Gain Control Settings";
					case 174:
						return "Use Speaker AGC";
					case 175:
						return "Use Microphone AGC";
					case 176:
						return "Speaker AGC Level:";
					case 177:
						return "Microphone AGC Level:";
					case 178:
						return "Characters Allowed (a to z, 0 to 9 '_')";
						
					case 179:
						return "Window Transparency";
						
					case 180:
						return "Application Behavior";
					case 181:
						return "Launch Application when Windows Starts";
					case 182:
						return "Start the Application in Hidden Mode";
					case 183:
						return "Main Windows Always On Top";
						
					case 184:
						return "Audio Devices";
						
					case 185:
						return "Microphone Audio Device";
					case 186:
						return "Speaker Audio Device";
					case 187:
						return "Ringing Audio Device";
						
					case 188:
						return "Ring Tone File";
					case 189:
						return "Light Color";
					case 190:
						return "User Account";
					case 191:
						return "Display Name:";
					case 192:
						return "User Name:";
					case 193:
						return "Phone Number";
					case 194:
						return "Password:";
					case 195:
						return "* Leave it blank to keep password";
					case 196:
						return "Notification Icon";
					case 197:
						return "Browse";
					case 198:
						return "Browse";
					case 199:
						return "Play";
					case 200:
						return "Stop";
					case 201:
						return "Clear Icon";
						
					case 202:
						return "Softphone Icon";
					case 203:
						return "Graphic Files";
					case 204:
						return "Wave Files";
					case 205:
						return "File Too Big.\nPlease choose a smaller file.";
						

					case 206:
						return "Invalid Wave File";
						

					//about Softphone

					case 207:
						// Chooses among four forms using two flags. ShowBuild() inserts "." and
						// GetBuild() after the version suffix, and IsBeta() appends " Beta". Each
						// form starts with the same fixed name, followed by the first four
						// characters of Application.ProductVersion and then GetVersionSuffix().
						if( ! B.DpiHelper.IsBeta() )
						{
							if( ! B.DpiHelper.ShowBuild() )
							{
								return "Quavazo Softphone " + Application.ProductVersion.Substring( 0, 4) +  B.DpiHelper.GetVersionSuffix() ;
							}
							else
							{
								return "Quavazo Softphone " + Application.ProductVersion.Substring( 0, 4) +  B.DpiHelper.GetVersionSuffix() + "." + B.DpiHelper.GetBuild() ;
							}
						}
						else
						{
							if( ! B.DpiHelper.ShowBuild() )
							{
								return "Quavazo Softphone " + Application.ProductVersion.Substring( 0, 4) +  B.DpiHelper.GetVersionSuffix() + " Beta" ;
							}
							else
							{
								return "Quavazo Softphone " + Application.ProductVersion.Substring( 0, 4) +  B.DpiHelper.GetVersionSuffix() + "." + B.DpiHelper.GetBuild() + " Beta" ;
							}
						}
					case 208:
						return "Copyright © 2002-2004 Dalsabex Inc.";
					case 209:
						return "Warning: This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.";
						
						
						//messages

					case 210:
						return "Failed to Load Address Book, Check that file 'AddressBook.xml' is not been used";

					case 211:
						return "Failed to Save Address Book, Check that file 'AddressBook.xml' is not been used";
						
					///Login form
					case 212:
						return "Account Information";
					case 213:
						return "Display Name:";
						
					case 214:
						return "User Name:";
						
					case 215:
						return "Phone Number:";
						
					case 216:
						return "Password:";
						
					case 217:
						return "Sign Up";
						//recent calls

					case 218:
						return "Received Calls";
						
					case 219:
						return "Dialed Calls";
						
					case 220:
						return "All Calls";
						
					case 221:
						return "Out: ";
						
					case 222:
						return "In : ";
						
					case 223:
						return "Unknown: ";

					case 224:
						return "Call Type:";
						
					case 225:
						return "Caller Id:";
						
					case 226:
						return "Called Id:";
						
					case 227:
						return "Date/Time:";
						
					case 228:
						return "Established:";
						
					case 229:
						return "Duration:";
						

					//calldata

					case 230:
						// "incall" (230) gives "Incoming Call", the same text as "eincoming" (95).
						// "answer" (111) gives "Incoming call" with a lowercase c, so the two
						// texts are not equal under an exact string comparison.
						return "Incoming Call";
						
					case 231:
						return "Outgoing Call";
						
					case 232:
						return "Unknown Call";
						

					//update
					case 233:
						return "Live Update...";
						
					case 234:
						return "A new version of Softphone is available.";
						
					case 235:
						return "Do you want to install it now?";
						
					case 236:
						return "Don't ask this question again";
						
					case 237:
						return "No, Later";
						
					case 238:
						return "Details >>";
						
					case 239:
						return "<< Details";
						
					case 240:
						return "Softphone LiveUpdate";
						
					case 241:
						return "Softphone LiveUpdate";
						
					case 242:
						return "Update Progress";
						
					case 243:
						return "Updating...";
						
					case 244:
						return "Progress";
						
						//Confirm PSw
					case 245:
						return "Password Confirmation";
						

					case 246:
						// This gives the same text as "appname" (76) but remains a separate key
						// and number.
						return "Quavazo Softphone";

						

					case 247:
						return "Do you already have an dallaZa.example account?";
						
					case 248:
						return "Configure the dallaZa SoftPhone to use my current dallaZa account.";
						
					case 249:
						return "Set up a new dallaZa account and configure my dallaZa SoftPhone.";
						
					case 250:
						return "Configure the dallaZa SoftPhone later.";
						
					case 251:
						return "YES";
						
					case 252:
						return "NO";
						
					case 253:
						return "CANCEL";

						#endregion
					#endregion
				}//switch
			
			}//if l
			// Reached only when the identifier is missing from the table or its number has no
			// case. It returns the empty string held in r.
			return r;
			

		}
	}
}
