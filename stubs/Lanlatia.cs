// Stand-in for the host program's plug-in contract, which the host hands in and which is not
// part of this repository. It holds only the members that the two plug-ins use.
namespace Lanlatia
{
    public interface IPlugin
    {
        string Title { get; }
        string Version { get; }
        string Author { get; }
        string Description { get; }
    }

    public interface ILoadPlugin: IPlugin
    {
        string FileExtension { get; }
        string FileDescription { get; }
        bool IsThisType(string FileName);
        bool OpenFile(string FileName);
        bool GetSite(out string Path, out string Name, out string URL);
        bool CloseOpenedFile();
    }

    public interface ISavePlugin: IPlugin
    {
        string FileExtension { get; }
        string FileDescription { get; }
        bool CreateFile(string FileName);
        bool PutSite(string Path, string Name, string URL, StateType State, ErrorType Error, string Error_Text);
        bool CloseCreatedFile();
    }

    public enum StateType
    {
        Not_Checked,
        Not_Exists,
        Old,
        Warning,
        Updated
    }

    public enum ErrorType
    {
        No_Error
    }
}
