using System;
using System.Xml;
using Lanlatia;

namespace UltraFXP_Plugin
{
    /// <summary>
    /// Call OpenFile, then GetSite until it returns false, then CloseOpenedFile.
    /// </summary>
    public class MainClass: ILoadPlugin
    {
        private const string ENTRY_1="MultiFxpSites";
        private const string ENTRY_2="Favorites";
        private const string GROUP="GROUP";
        private const string NAME="NAME";
        private const string SITE="SITE";
        private const string HOST="HOST";
        private const string PORT="PORT";
        private const string USER="USER";
        private const string PASS="PASS";

        private XmlTextReader File;

        private string Grp;

        public MainClass()
        {
            File=null;
            Grp=null;
        }

        /// <summary>
        /// Closes the reader if the caller never called CloseOpenedFile.
        /// </summary>
        ~MainClass()
        {
            CloseOpenedFile();
        }

        private void AddGroup(string Name)
        {
            // Grp must not be null, and OpenFile sets it to empty. A backslash in a name becomes
            // '-' so it is not taken as a separator, e.g. "" + "A\B" gives "A-B", then adding
            // "Sub" gives "A-B\Sub".
            Grp+=(Grp!=String.Empty?"\\":"")+Name.Replace('\\', '-');
        }

        private void DelGroup()
        {
            // Drops the last segment, e.g. "A-B\Sub" becomes "A-B", and "A-B" becomes empty.
            int i=Grp.LastIndexOf("\\");
            if (i!=-1)
                Grp=Grp.Substring(0, i);
            else
                Grp=String.Empty;
        }

        #region IPlugin Members

        public string Title
        {
            get
            {
                return("FTPrush / UltraFXP loader plugin");
            }
        }

        public string Version
        {
            get
            {
                return("0.1a");
            }
        }

        public string Author
        {
            get
            {
                return("John Sample");
            }
        }

        public string Description
        {
            get
            {
                return("This plugin load an FTPrush / UltraFXP rushsite.xml or sites.xml file.");
            }
        }

        #endregion

        public string FileExtension
        {
            get
            {
                return("rushsite.xml; sites.xml");
            }
        }

        public string FileDescription
        {
            get
            {
                return("FTPrush / UltraFXP sites file (rushsite.xml; sites.xml)");
            }
        }

        public override string ToString()
        {
            return($"{Title} v{Version} by {Author}");
        }

        public bool IsThisType(string FileName)
        {
            XmlTextReader rx=null;
            bool MFXP=false, Site=false, IsIt=false;
            int Entry=-1;

            try
            {
                rx=new XmlTextReader(FileName);
                // With no resolver, no external DTD or entity is fetched while reading.
                rx.XmlResolver=null;
                rx.WhitespaceHandling=WhitespaceHandling.None;

                // Stops early once a group, a site and a non-blank host have all been seen
                // together.
                while (rx.Read() && (!MFXP || !Site || !IsIt))
                {
                    if (rx.Name==GROUP)
                    {
                        // Only a GROUP element with exactly one attribute, NAME, holding one of
                        // the two entry names, starts the search.
                        if ((rx.NodeType==XmlNodeType.Element)&&(rx.AttributeCount==1))
                        {
                            rx.MoveToAttribute(0);
                            if (rx.Name==NAME)
                                if ((rx.Value==ENTRY_1)||(rx.Value==ENTRY_2))
                                {
                                    // The reader sits on the NAME attribute, one level below
                                    // the group.
                                    Entry=rx.Depth-1;
                                    MFXP=true;
                                    Site=false;
                                    IsIt=false;
                                    continue;
                                }
                        }
                        // Closing the entry group clears all three flags, so a site only counts
                        // while it is still open; a nested group's closing keeps them.
                        if ((rx.NodeType==XmlNodeType.EndElement)&&(rx.Depth==Entry))
                        {
                            MFXP=false;
                            Site=false;
                            IsIt=false;
                            continue;
                        }
                    }
                    if (MFXP)
                    {
                        if (rx.Name==SITE)
                        {
                            if ((rx.NodeType==XmlNodeType.Element)&&(rx.AttributeCount>=1))
                            {
                                Site=true;
                                IsIt=false;
                                continue;
                            }
                            if (rx.NodeType==XmlNodeType.EndElement)
                            {
                                Site=false;
                                IsIt=false;
                                continue;
                            }
                        }

                        if (Site)
                            if (rx.Name==HOST)
                                if (rx.Read() && rx.Value.Trim() != String.Empty)
                                    IsIt=true;
                    }
                }
            }
            catch
            {
                return(false);
            }
            finally
            {
                if (rx!=null)
                    rx.Close();
            }

            // True only if the loop stopped inside a site whose host was found.
            if (MFXP)
                if (Site)
                    return(IsIt);

            return(false);
        }

        public bool OpenFile(string FileName)
        {
            // A reader left open by an earlier OpenFile is closed first.
            CloseOpenedFile();
            try
            {
                File=new XmlTextReader(FileName);
                File.XmlResolver=null;
                File.WhitespaceHandling=WhitespaceHandling.None;

                // Skips to the entry group; if none is found, the reader ends at EOF and false is
                // returned.
                while (File.Read())
                    if (File.Name==GROUP && File.AttributeCount==1)
                    {
                        File.MoveToAttribute(0);
                        if (File.Name==NAME && (File.Value==ENTRY_1 ||File.Value==ENTRY_2))
                            break;
                    }

                // Moves past the entry group so that its own name never becomes part of a path.
                File.Read();
            }
            catch
            {
                CloseOpenedFile();
                return(false);
            }

            // Paths are relative to the entry group.
            Grp=String.Empty;

            if (!File.EOF)
                return(true);
            else
            {
                CloseOpenedFile();
                return(false);
            }
        }

        public bool CloseOpenedFile()
        {
            if (File!=null)
            {
                File.Close();
                File=null;
                return(true);
            }
            else
                return(false);
        }

        public bool GetSite(out string Path, out string Name, out string URL)
        {
            bool Found=false, Site=false;
            string the_Grp=null, the_Name=null, the_Host=null, the_Port=null, the_User=null, the_Passwd=null;

            Path=null;
            Name=null;
            URL=null;

            do
            {
                if (File.NodeType==XmlNodeType.Element)
                {
                    // After a match the reader sits on the NAME attribute, so File.Name is "NAME"
                    // and the later tests in this pass do not fire. An empty <GROUP/> has no end
                    // element to drop its name again, so it is not added.
                    if (File.Name==GROUP && !File.IsEmptyElement && File.AttributeCount>=1 && File.MoveToAttribute(NAME))
                        AddGroup(File.Value);

                    if (File.Name==SITE && File.AttributeCount>=1 && File.MoveToAttribute(NAME))
                    {
                        the_Name=File.Value;
                        the_Grp=Grp;
                        Site=true;
                    }

                    if (Site && File.Name==HOST)
                    {
                        File.Read();
                        the_Host=File.Value.Trim();
                    }

                    if (Site && File.Name==PORT)
                    {
                        File.Read();
                        the_Port=File.Value.Trim();
                    }

                    if (Site && File.Name==USER)
                    {
                        File.Read();
                        the_User=File.Value.Trim();
                    }

                    if (Site && File.Name==PASS)
                    {
                        File.Read();
                        the_Passwd=File.Value.Trim();
                    }
                }

                if (File.NodeType==XmlNodeType.EndElement)
                {
                    // The empty check keeps the closing tag of the entry group from trimming a
                    // path that is already empty.
                    if ((File.Name==GROUP) && (Grp!=String.Empty))
                        DelGroup();

                    // Found is true only when a SITE start with a NAME was seen. A SITE without
                    // one is passed over.
                    if (File.Name==SITE)
                        Found=Site;
                }

            } while (File.Read() && !File.EOF && !Found);

            if (Found)
            {
                Name=the_Name;
                Path=the_Grp;
                URL="ftp://"+((the_User!=null)?Uri.EscapeDataString(the_User)+":"+Uri.EscapeDataString(the_Passwd??"")+"@":"")+the_Host+((the_Port!=null)?":"+the_Port:"");
            }
            return(Found);
        }
    }
}
