using System.IO;
using System.Text;
using Lanlatia;
using Xunit;

namespace Tests
{
    public class SaverTests
    {
        private static string Report(params (string Path, string Name, StateType State, string Text)[] Sites)
        {
            string Name=Path.GetTempFileName();
            ISavePlugin Saver=new HTML_Plugin.MainClass();
            Assert.True(Saver.CreateFile(Name));
            foreach (var S in Sites)
                Saver.PutSite(S.Path, S.Name, "ftp://h", S.State, ErrorType.No_Error, S.Text);
            Assert.True(Saver.CloseCreatedFile());
            Assert.False(Saver.CloseCreatedFile());
            return(File.ReadAllText(Name, Encoding.Latin1));
        }

        [Fact]
        public void SaverNamesItselfAndCannotCloseBeforeCreate()
        {
            ISavePlugin Saver=new HTML_Plugin.MainClass();
            Assert.Equal("HTML saver plugin v0.1a by Sample Author", Saver.ToString());
            Assert.False(Saver.CloseCreatedFile());
        }

        [Fact]
        public void ReportHoldsFoldersSitesAndTree()
        {
            string Html=Report(
                ("Work", "W1", StateType.Updated, ""),
                ("Work\\Sub", "S1", StateType.Old, "bad </script> \"here\""),
                ("", "R1", StateType.Not_Exists, ""),
                ("Work", "W2", StateType.Warning, ""),
                ("Empty\\Full", "F1", StateType.Not_Checked, ""));

            Assert.Contains("Nam[0] = \"\\x3Cb\\x3E\\x3Cu\\x3E[~ROOT]", Html);
            Assert.Contains("Def[0][0] = new Array (\"R1\", \"ftp://h\", \"Not_Exists\", \"No_Error\", \"\", \"#C2D0F5\");", Html);
            Assert.Contains("Nam[1] = \"Empty &gt; \\x3Cb\\x3E\\x3Cu\\x3EFull", Html);
            Assert.Contains("Def[1][0] = new Array (\"F1\", \"ftp://h\", \"Not_Checked\", \"No_Error\", \"\", \"#FFFFFF\");", Html);
            Assert.Contains("Nam[2] = \"\\x3Cb\\x3E\\x3Cu\\x3EWork", Html);
            Assert.Contains("Def[2][0] = new Array (\"W1\", \"ftp://h\", \"Updated\", \"No_Error\", \"\", \"#D1EFC2\");", Html);
            Assert.Contains("Def[2][1] = new Array (\"W2\", \"ftp://h\", \"Warning\", \"No_Error\", \"\", \"#FAF4AF\");", Html);
            Assert.Contains("Nam[3] = \"Work &gt; \\x3Cb\\x3E\\x3Cu\\x3ESub", Html);
            Assert.Contains("\"bad &lt;/script&gt; &quot;here&quot;\", \"#F3CDD5\");", Html);
            Assert.DoesNotContain("Def[4]", Html);
            Assert.Contains("color=\"gray\">&nbsp;<b>Empty</b>", Html);
            Assert.Contains("color=\"blue\">&nbsp;&nbsp;<a class=\"linkz\" onClick=\"Write_path (Def[1], 1);\"><b>Full</b>", Html);
            Assert.Contains("color=\"blue\">&nbsp;<a class=\"linkz\" onClick=\"Write_path (Def[2], 2);\"><b>Work</b>", Html);
        }

        [Fact]
        public void ReportKeepsLettersRootNamesAndLevels()
        {
            // Report reads the file back as iso-8859-1, so "Caffè" is found only when each
            // letter was written as that one byte.
            string Html=Report(
                ("Bar", "Caffè", StateType.Not_Checked, ""),
                ("MyROOT", "M1", StateType.Not_Checked, ""),
                ("X\\\\Y", "Y1", StateType.Not_Checked, ""),
                ("X\\Y", "Y2", StateType.Not_Checked, ""));
            Assert.Contains("new Array (\"Caffè\"", Html);
            Assert.Contains("new Array (\"M1\"", Html);
            Assert.Contains("new Array (\"Y1\"", Html);
            Assert.Contains("\"><b>MyROOT</b></a>", Html);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Html, "<b>Y</b>"));
            Assert.Contains("&nbsp;&nbsp;<a class=\"linkz\" onClick=\"Write_path (Def[2], 2);\"><b>Y</b>", Html);
        }
    }
}
