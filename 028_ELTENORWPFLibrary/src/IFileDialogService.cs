namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Desktop file, folder and link operations behind one contract, so view models never open WPF
    /// or shell dialogs directly.
    /// </summary>
    public interface IFileDialogService
    {
        /// <summary>
        /// Boolean result only; the shown code gives no meaning beyond that.
        /// </summary>
        bool TestExtended();
        /// <summary>
        /// Initial Directory는 파라미타로 입력받으며 리턴할 때 변경하지 않음
        /// </summary>
        bool ShowOpenFileDialog(string ext, string filter, ref string fileName, string initialDirectory = null);
        /// <summary>
        /// Initial Directory는 파라미타로 입력받으며 리턴할 때 변경하지 않음
        /// </summary>
        bool ShowOpenMultiFileDialog(string ext, string filter, out string[] fileNames, string initialDirectory = null);
        /// <summary>
        /// Initial Directory는 파라미타로 입력받으며 리턴할 때 변경하지 않음
        /// </summary>
        bool ShowSaveFileDialog(string ext, string filter, ref string fileName, string initialDirectory = null);
        /// <summary>
        /// 폴더 선택 대화상자
        /// </summary>
        /// <param name="directory">폴더 다이얼로그를 열 때 초기 폴더를 지정하고 폴더 다이얼로그를 닫을 때 선택된 폴더를 받음</param>
        bool ShowFolderDialog(string description, ref string directory);
        /// <summary>
        /// Opens the given url; no result is returned, so callers cannot tell whether it opened.
        /// </summary>
        void ShowBrowserUrl(string url);
    }
}
