using System.Collections.Generic;
using System.IO;
using Lanlatia;
using Xunit;

namespace Tests
{
    public class LoaderTests
    {
        private const string SITES=
            "<FTPRUSH><GROUP NAME=\"Other\"><SITE NAME=\"Skipped\"><HOST>x</HOST></SITE></GROUP>"+
            "<GROUP NAME=\"MultiFxpSites\">"+
            "<SITE NAME=\"Top\"><HOST> top.example </HOST></SITE>"+
            "<GROUP NAME=\"Work\"><GROUP NAME=\"Empty\"/><GROUP NAME=\"Sub\">"+
            "<SITE NAME=\"Deep\"><HOST>deep.example</HOST><PORT>2121</PORT><USER>u@x</USER><PASS>p:/w</PASS></SITE>"+
            "</GROUP><SITE NAME=\"Back\"><HOST>back.example</HOST></SITE></GROUP>"+
            "<GROUP NAME=\"A\\B\"><SITE NAME=\"Slash\"><HOST>s.example</HOST><USER>v</USER><PASS>q</PASS></SITE></GROUP>"+
            "</GROUP></FTPRUSH>";

        private static string Write(string Text)
        {
            string Name=Path.GetTempFileName();
            File.WriteAllText(Name, Text);
            return(Name);
        }

        [Fact]
        public void LoaderNamesItself()
        {
            Assert.Equal("FTPrush / UltraFXP loader plugin v0.1a by John Sample", new UltraFXP_Plugin.MainClass().ToString());
        }

        [Fact]
        public void IsThisTypeTellsASitesFile()
        {
            ILoadPlugin Loader=new UltraFXP_Plugin.MainClass();
            Assert.True(Loader.IsThisType(Write(SITES)));
            Assert.False(Loader.IsThisType(Write("<FTPRUSH><GROUP NAME=\"Other\"><SITE NAME=\"A\"><HOST>a</HOST></SITE></GROUP></FTPRUSH>")));
            // A nested group that closes before the first site leaves the entry group open.
            Assert.True(Loader.IsThisType(Write(
                "<FTPRUSH>\n<GROUP NAME=\"MultiFxpSites\">\n  <GROUP NAME=\"Empty\"></GROUP>\n"+
                "  <SITE NAME=\"Alpha\"><HOST>a.example</HOST></SITE>\n</GROUP>\n</FTPRUSH>\n")));
        }

        [Fact]
        public void UnreadableFilesAreFalse()
        {
            string Missing=Path.Combine(Path.GetTempPath(), "no-such-dir", "sites.xml");
            string Text=Write("this is not XML <<");
            ILoadPlugin Loader=new UltraFXP_Plugin.MainClass();
            Assert.False(Loader.IsThisType(Missing));
            Assert.False(Loader.IsThisType(Text));
            Assert.False(Loader.OpenFile(Missing));
            Assert.False(Loader.OpenFile(Text));
            Assert.False(Loader.OpenFile(Write("<FTPRUSH><GROUP NAME=\"Other\"></GROUP></FTPRUSH>")));
        }

        [Fact]
        public void GetSiteReadsEverySite()
        {
            ILoadPlugin Loader=new UltraFXP_Plugin.MainClass();
            Assert.True(Loader.OpenFile(Write(SITES)));
            var Sites=new List<string>();
            while (Loader.GetSite(out string SitePath, out string Name, out string URL))
                Sites.Add(SitePath+"|"+Name+"|"+URL);
            Assert.True(Loader.CloseOpenedFile());
            Assert.Equal(new[] {
                "|Top|ftp://top.example",
                "Work\\Sub|Deep|ftp://u%40x:p%3A%2Fw@deep.example:2121",
                "Work|Back|ftp://back.example",
                "A-B|Slash|ftp://v:q@s.example" }, Sites);
        }
    }
}
