using System;
using System.IO;
using System.Text;
using System.Collections;
using Lanlatia;

namespace HTML_Plugin {

	//////////////////////////////////////////////////
	// Il Plugin
	//////////////////////////////////////////////////
	public class MainClass : ISavePlugin, IPlugin {

		// HTML Stream
		private StreamWriter File;
		private ArrayList    Arr;
		private static string PARTE_1 = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\n" +
										"<html>\n" +
										"  <head>\n" +
										"    <title>Cocomero HTML report";
		private static string PARTE_1_1 = "</title>\n" +
										  "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">\n" +
										  "\n" +
										  "    <script language=\"JavaScript\" type=\"text/JavaScript\">\n" +
										  "\n";
		private static string PARTE_2  = "\n" +
										 "function Write_table (Def_one)\n" +
										 "{\n" +
										 "var Ret;\n" +
										 "\n" +
										 "  Ret  = \"\"\n" +
										 "  Ret += \"  <table width=\\\"90%\\\" border=\\\"0\\\" cellspacing=\\\"1\\\" cellpadding=\\\"1\\\" bgcolor=\\\"#000000\\\">\";\n" +
										 "  Ret += \"      <tr bgcolor=\\\"#DDD9DA\\\">\";\n" +
										 "  Ret += \"        <td width=\\\"100%\\\" height=\\\"25\\\" colspan=\\\"2\\\" align=\\\"left\\\"><font size=\\\"2\\\" face=\\\"Courier New, Courier, mono\\\" color=\\\"black\\\"><strong>&nbsp;\" + Def_one[0] + \" - [&nbsp;<a href=\\\"\" + Def_one[1] + \"\\\" target=\\\"_new\\\"><font color=\\\"#0000FF\\\">\" + Def_one[1] + \"</font></a>&nbsp;]</strong></font></td>\";\n" +
										 "  Ret += \"       </tr>\";\n" +
										 "  Ret += \"      <tr bgcolor=\\\"\" + Def_one[5] + \"\\\">\";\n" +
										 "  Ret += \"        <td width=\\\"20%\\\" align=\\\"right\\\"><font face=\\\"Courier New, Courier, mono\\\" size=\\\"2\\\"><strong>State type:&nbsp;</strong></font></td>\";\n" +
										 "  Ret += \"        <td width=\\\"80%\\\" align=\\\"left\\\"><font face=\\\"Courier New, Courier, mono\\\" size=\\\"2\\\">&nbsp;\" + Def_one[2] + \"</font></td>\";\n" +
										 "  Ret += \"      </tr>\";\n" +
										 "  Ret += \"      <tr bgcolor=\\\"\" + Def_one[5] + \"\\\">\";\n" +
										 "  Ret += \"        <td width=\\\"20%\\\" align=\\\"right\\\"><font face=\\\"Courier New, Courier, mono\\\" size=\\\"2\\\"><strong>Error type:&nbsp;</strong></font></td>\";\n" +
										 "  Ret += \"        <td width=\\\"80%\\\" align=\\\"left\\\"><font face=\\\"Courier New, Courier, mono\\\" size=\\\"2\\\">&nbsp;\" + Def_one[3] + \"</font></td>\";\n" +
										 "  Ret += \"      </tr>\";\n" +
										 "  if (Def_one[4] != \"\")\n" +
										 "  {\n" +
										 "    Ret += \"      <tr bgcolor=\\\"\" + Def_one[5] + \"\\\">\";\n" +
										 "    Ret += \"        <td width=\\\"100%\\\" height=\\\"25\\\" colspan=\\\"2\\\" align=\\\"left\\\"><font face=\\\"Courier New, Courier, mono\\\" size=\\\"2\\\" color=\\\"darkred\\\"><strong>\" + Def_one[4] + \"</strong></font></td>\";\n" +
										 "    Ret += \"      </tr>\";\n" +
										 "  }\n" +
										 "  Ret += \"    </table>\";\n" +
										 "\t return (Ret);\n" +
										 "}\n" +
										 "\n" +
										 "function Write_path (Def_path, Ind)\n" +
										 "{\n" +
										 "var I, Ret;\n" +
										 "\n" +
										 "  if (Def_path == undefined) return \"\";\n" +
										 "  Ret  = \"<font face=\\\"Arial,sans-serif\\\" color=\\\"#006699\\\" size=\\\"4\\\">\" + Nam[Ind] + \"</font>\";\n" +
										 "  Ret += \"<font face=\\\"Arial,sans-serif\\\" color=\\\"#334d55\\\"><h5>\" + parseInt (Def_path.length) + ((Def_path.length > 1) ? (\" sites\") : (\" site\")) + \" checked</h5></font>\";\n" +
										 "  for (I = 0; I < Def_path.length; I++) Ret += Write_table (Def_path[I]) + \"<br><br>\";\n" +
										 "  document.getElementById (\"contenuto\").innerHTML = Ret;\n" +
										 "}\n" +
										 "\n" +
										 "</script>\n" +
										 "\n" +
										 "<style type=\"text/css\">\n" +
										 "\tA:link, \n" +
										 "\tA:visited  { text-decoration: none       }\n" +
										 "\tA:hover    { text-decoration: underline  }\n" +
										 "   .linkz     { cursor: hand;               }\n" +
										 "</style>\n" +
										 "\n" +
										 "</head>\n" +
										 "\n" +
										 "<body onLoad=\"Write_path (Def[0], 0);\">\n" +
										 "<table width=\"100%\"  border=\"0\">\n" +
										 "<tr>\n" +
										 "  <td width=\"25%\" valign=\"top\">\n" +
										 "    <table width=\"100%\" cellspacing=\"1\"  cellpadding=\"10\" bgcolor=\"#cccccc\">\n" +
										 "\t  <tr>\n" +
										 "\t    <td  bgcolor=\"#eeeeee\">\n";
		private static string PARTE_3  = "        </td>\n" +
										 "      </tr>\n" +
										 "\t  <tr>\n" +
										 "        <td align=\"center\" bgcolor=\"#EEFFEE\">\n" +
										 "          <a href=\"http://www.reportsite.example/\" target=\"_blank\"><b><font face=\"Courier New, Courier, mono\" color=\"magenta\">http://www.reportsite.example/</font></b></a>\n" +
										 "        </td>\n" +
										 "      </tr>\n" +
										 "\t</table>\n" +
										 "  </td>\n" +
										 "\n" +
										 "  <td id=\"contenuto\" align=\"center\" valign=\"top\">\n" +
										 "  </td>\n" +
										 "</tr>\n" +
										 "</table>\n" +
										 "</body>\n" +
										 "</html>\n";

		// Metodi
		public MainClass() {
			File = null;
			Arr = null;
		}
		~MainClass() {
			// An error here would end the process from the finalizer thread.
			try {
				CloseCreatedFile ();
			} catch {
			}
		}
		public string Title {
			get {
				return "HTML saver plugin";
			}
		}
		public string Version {
			get {
				return "0.1a";
			}
		}
		public string Author {
			get {
				return "Sample Author";
			}
		}
		public string Description {
			get {
				return "This plugin save an HTML file as report.";
			}
		}
		public string FileExtension {
			get {
				return "*.html";
			}
		}
		public string FileDescription {
			get {
				return "HyperText Markup Language (*.html)";
			}
		}
		public override string ToString () {
			return string.Format ("{0} v{1} by {2}", Title, Version, Author);
		}
		public bool CreateFile (string FileName) {
			// Open stream
			try {
				File = new StreamWriter (FileName, false, Encoding.GetEncoding ("iso-8859-1"));
				Arr = new ArrayList ();
			} catch {
				return false;
			}
			return (true);
		}
		/// <summary>
		/// Returns false when CreateFile never succeeded or the file is already closed. Nulling
		/// File and Arr makes a second call, including the one from the finalizer, do nothing.
		/// </summary>
		public bool CloseCreatedFile () {
			if (File != null && Arr != null) {
				string         Tmp;
				object         Tmp_P;
				Info           Tmp_I;
				ArrayList      Nav_Arr;
				DeepPath       New_DP;
				int            Ind;

				// Organizzo gli oggetti
				Arr.Sort();
				
				// Costruisco l'albero
				Nav_Arr = new ArrayList ();
				Nav_Arr.Add (new DeepPath ("ROOT", 0, null));
				foreach (Info One in Arr) {
					Tmp_P = Nav_Arr[0];
					int Lev = 1;
					// Lev counts only the segments that become tree nodes, so "A\\\\B" puts B at
					// level 2, beside the B of "A\\B".
					foreach (string P in One.Path.Split ('\\')) {
						if (P.Trim () != "") {
							New_DP = new DeepPath (P.Trim (), Lev, Tmp_P);
							// Parent is compared with == on object, so a match needs the very
							// boxed instance held in Nav_Arr. Tmp_P always comes from Nav_Arr,
							// which is what lets the same folder under the same parent be found
							// again instead of added twice.
							if ((Ind = Nav_Arr.IndexOf (New_DP)) == -1) Ind = Nav_Arr.Add (New_DP);
							Tmp_P = Nav_Arr[Ind];
							Lev++;
						}
					}
				}
				
				// Scrivo il primo pezzo
				File.Write (PARTE_1);
				File.Write (" (" + DateTime.Now + ")");
				File.Write (PARTE_1_1);
				File.Write ("      var Def;\n");
				File.Write ("      var Nam;\n");
				File.Write ("\n");
				File.Write ("      Def = new Array ();\n");
				File.Write ("      Nam = new Array ();\n");

				// Definisco l'array
				int Ind_D = 0;
				int[] Ind_DD;
				int O_Tmp, Cur_D;
				Info Search = new Info (null, null, null, null, null, null, null);
				// Ind_DD maps each Nav_Arr position to its Def index, or to -1 for a folder with
				// no sites. The link loop below walks Nav_Arr in the same order and relies on
				// this.
				Ind_DD = new int[Nav_Arr.Count]; int Ind_DD_2 = 0;
				foreach (DeepPath dp in Nav_Arr) {
					Ind_DD[Ind_DD_2] = -1;
					// The ROOT node rebuilds to "", which matches sites whose Path was null or
					// empty.
					Tmp = dp.Rebuild ();
					Search.Path = Tmp;
					O_Tmp  = 0;
					Cur_D = -1;
					// Info.Equals compares Path only, so each pass finds the next site in this
					// folder. RemoveAt keeps the loop finite and stops a site from being written
					// under two nodes.
					while ((Ind = Arr.IndexOf (Search)) != -1) {
						Tmp_I = (Info) Arr[Ind];
						if (Cur_D == -1) {
							Cur_D = Ind_D;
							Ind_DD[Ind_DD_2] = Ind_D++;
							File.Write ("      Def[" + Cur_D + "] = new Array ();\n");
							Tmp = Tmp_I.Path;
							// Pos is taken before the empty-path swap. For "" it is -1, so all of
							// "[~ROOT]" is bolded. For "A\\B", Pos is 1: "A\\" stays plain, "B" is
							// bold, and the backslash then becomes " &gt; ".
							int Pos = Tmp.LastIndexOf ('\\');
							if (Tmp == "") Tmp = "[~ROOT]";
							Tmp = HtmlText (Tmp.Substring (0, Pos + 1)) + "<b><u>" + HtmlText (Tmp.Substring (Pos + 1)) + "</u></b>";
							Tmp = Tmp.Replace ("\\", " &gt; ");
							File.Write ("      Nam[" + Cur_D + "] = \"" + JsText (Tmp) + "\";\n");
						}
						// Every field is HTML-encoded and then JS-escaped, in that order, because
						// it lands in a double-quoted script literal and later in innerHTML. EText
						// skips HtmlText here because PutSite already encoded it.
						File.Write ("      Def[" + Cur_D + "][" + O_Tmp++ + "] = new Array (\"" + JsText (HtmlText (Tmp_I.Name)) + "\", \"" + JsText (HtmlText (Tmp_I.Link)) + "\", \"" + JsText (HtmlText (Tmp_I.State)) + "\", \"" + JsText (HtmlText (Tmp_I.Error)) + "\", \"" + JsText (Tmp_I.EText) + "\", \"" + JsText (Tmp_I.Color) + "\");\n");
						Arr.RemoveAt (Ind);
					}
					Ind_DD_2++;
				}
				// PARTE_2 has to come after the Def and Nam arrays. The body onLoad shows Def[0],
				// the first folder that holds sites.
				File.Write (PARTE_2);
				
				// Genero il link
				Ind_DD_2 = 0;
				foreach (DeepPath dp in Nav_Arr) {
					Tmp = string.Empty;
					// Indentation is one &nbsp; per tree level, so the ROOT node at level 0 gets
					// none.
					for (int I = 0; I < dp.Level; I++) Tmp += "&nbsp;";
					// Only folders that hold sites get a clickable link. Empty folders are drawn
					// in grey.
					if (Ind_DD[Ind_DD_2] != -1) {
						File.Write ("\t<font face=\"Courier New, Courier, mono\" color=\"blue\">" + Tmp + "<a class=\"linkz\" onClick=\"Write_path (Def[" + Ind_DD[Ind_DD_2] + "], " + Ind_DD[Ind_DD_2] + ");\"><b>" + HtmlText (dp.Path) + "</b></a></font><br>\n");
					} else {
						File.Write ("\t<font face=\"Courier New, Courier, mono\" color=\"gray\">" + Tmp + "<b>" + HtmlText (dp.Path) + "</b></font><br>\n");
					}
					Ind_DD_2++;
				}
				
				// Fine
				File.Write (PARTE_3);
				File.Close ();
				File = null;
				Arr = null;
				Nav_Arr = null;
				Ind_DD = null;
				return (true);
			}
			return (false);
		}
		/// <summary>
		/// CreateFile must succeed first, because Arr is null until then. Unknown states get a
		/// black background.
		/// </summary>
		public bool PutSite (string Path, string Name, string URL, StateType State, ErrorType Error, string Error_Text) {
			string    Col;

			// Controllo la tipologia di stato
			switch (State) {
				case StateType.Not_Checked: Col = "#FFFFFF"; break;
				case StateType.Not_Exists:  Col = "#C2D0F5"; break;
				case StateType.Old:         Col = "#F3CDD5"; break;
				case StateType.Warning:     Col = "#FAF4AF"; break;
				case StateType.Updated:     Col = "#D1EFC2"; break;
				default:                    Col = "#000000"; break;
			}
				
			// Salvo l'informazione in un Array
			Arr.Add (new Info (Path, Name, URL, State.ToString(), Error.ToString(), HtmlText (Error_Text).Replace ("\r\n", "<br>"), Col));
			return (true);
		}

		private static string HtmlText (string S) {
			if (S == null) return string.Empty;
			return S.Replace ("&", "&amp;").Replace ("<", "&lt;").Replace (">", "&gt;").Replace ("\"", "&quot;").Replace ("'", "&#39;");
		}

		private static string JsText (string S) {
			if (S == null) return string.Empty;
			StringBuilder Sb = new StringBuilder (S.Length);
			foreach (char C in S) {
				switch (C) {
					case '\\': Sb.Append ("\\\\"); break;
					case '"':  Sb.Append ("\\\""); break;
					case '\'': Sb.Append ("\\'"); break;
					case '\r': Sb.Append ("\\r"); break;
					case '\n': Sb.Append ("\\n"); break;
					// Escaping < and > keeps a "</script>" inside data from closing the script
					// block early.
					case '<':  Sb.Append ("\\x3C"); break;
					case '>':  Sb.Append ("\\x3E"); break;
					default:
						if (C < 0x20 || C == '\u2028' || C == '\u2029') Sb.Append ("\\u" + ((int) C).ToString ("X4"));
						else Sb.Append (C);
						break;
				}
			}
			return Sb.ToString ();
		}

		// Struttura di salvataggio dati
		struct Info : IComparable {
			public string Path, Name, Link, State, Error, EText, Color;

			// Costruttore
			public Info (string Path, string Name, string Link, string State, string Error, string EText, string Color) {
				// Stored as the tree rebuilds it, with trimmed segments and no blank ones, so
				// that "A\\\\B " is found under the folder B of A.
				this.Path  = (Path != null) ? string.Join ("\\", Path.Split ('\\', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) : "";
				this.Name  = Name;
				this.Link  = Link;
				this.State = State;
				this.Error = Error;
				this.EText = EText;
				this.Color = Color;
			}

			// Compare (...)
			public int CompareTo (object obj) {
				Info Tmp = (Info) obj;
				return (Path.CompareTo (Tmp.Path));
			}

			// Equal (...)
			public override bool Equals (object obj) {
				if (obj is Info) return ((Info) obj).Path == Path;
				return (false);
			}
		}
		/// <summary>
		/// Parent holds the boxed DeepPath from Nav_Arr, or null for ROOT.
		/// </summary>
		struct DeepPath {
			public string Path;
			public int Level;
			public object Parent;

			// Costruttore
			public DeepPath (string Path, int Level, object Parent) {
				this.Path   = Path;
				this.Level  = Level;
				this.Parent = Parent;
			}

			// Equals (...)
			public override bool Equals (object obj) {
				if (obj is DeepPath) {
					DeepPath DP = (DeepPath) obj;
					return (DP.Path == Path && DP.Level == Level && DP.Parent == Parent);
				}
				return (false);
			}

			// Rebuild (...)
			public string Rebuild () {
				// Walks up to ROOT, then drops the top node's name and the leading backslash, so
				// a folder at level 1 named A rebuilds to "A".
				string RString = string.Empty;
				object Tmp = Parent;
				while (Tmp != null) {
					RString = ((DeepPath) Tmp).Path + "\\" + RString;
					Tmp = ((DeepPath) Tmp).Parent;
				}
				RString += Path;
				RString = RString.Substring ("ROOT".Length);
				if (RString.Length > 0 && RString[0] == '\\') return RString.Remove (0, 1);
				return (RString);
			}
		}

	}
}
