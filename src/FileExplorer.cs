/*
 * Shows a SimpleFileBrowser load dialog and keeps the first picked path. It raises a flag that
 * another component checks with IsPathChange, reads with GetPath and resets with ClearPathChange.
 */
using SimpleFileBrowser;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FileExplorer : MonoBehaviour
{
    private string path;
    private bool isNewPath;
    void Start()
    {
        path = "";
        isNewPath = false;
    }

    public void OpenExplorer()
    {
        FileBrowser.AddQuickLink("Users", @"C:\Users", null);
        StartCoroutine(ShowLoadDialogCoroutine());
    }

    IEnumerator ShowLoadDialogCoroutine()
    {
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.FilesAndFolders, true, null, null, "Select Folder", "Select");
        if (FileBrowser.Success)
        {
            // Only the first entry is kept even though multi-selection is enabled. isNewPath stays
            // set until ClearPathChange is called.
            path = FileBrowser.Result[0];
            isNewPath = true;
            FileBrowser.AddQuickLink("Users", FileBrowser.Result[0], null);
        }
    }

    public bool IsPathChange()
    {
        return isNewPath;
    }

    public void ClearPathChange()
    {
        isNewPath = false;
    }
    public string GetPath()
    {
        return path;
    }
}
