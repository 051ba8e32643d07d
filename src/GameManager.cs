/*
 * Drives the UI of the section editor. Each frame it checks the FileExplorer for a newly picked
 * folder, passes it to FileManager, and rebuilds one row per section, ordered to follow
 * Informe.tex. Button handlers create, rename, delete, reorder and toggle sections through
 * FileManager, using selected (the section name last clicked) and the cached folders array.
 * validFolder gates creating, renaming and the bulk mode switches.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public FileManager fm;
    public FileExplorer fe;
    private string selected = "";
    private string path = "";
    public GameObject folderPrefab;
    public Transform folderContainer;
    public InputField Field;
    public InputField SectionNameField;
    private string[] folders;
    /// <summary>
    /// Set only in Update, true when a picked folder passes FileManager.SetPath and false when it
    /// fails.
    /// </summary>
    private bool validFolder;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Each pick is handled once, since ClearPathChange at the end lowers the flag.
        if (fe.IsPathChange())
        {
            path = fe.GetPath();
            CleanSearch();
            string result;
            if (fm.SetPath(path))
            {
                validFolder = true;
                result = "Current folder: ";
                fm.SearchFolders();
                folders = fm.GetFolders();
                foreach (var item in folders)
                {
                    // Row names are folder names relative to the root, the same names FileManager
                    // matches against Informe.tex.
                    string small_name = item.Substring(path.Length + 1);
                    FolderAdded(small_name);
                }
                // Rows are created in scan order, then reordered to the \input order in
                // Informe.tex.
                fm.SincOrders();

                if (folders.Length != 0)
                {
                    // The first row gets no Up/Down buttons and a transparent panel. UpInd also
                    // refuses to move a row into index 0, so the first section stays in place.
                    Transform firstRow = GameObject.Find("Canvas/Search Panel/Panel/").transform.GetChild(0);
                    firstRow.Find("Up").gameObject.SetActive(false);
                    firstRow.Find("Down").gameObject.SetActive(false);
                    firstRow.Find("Panel").GetComponent<Image>().color = new Color(0, 0, 0, 0);
                }
            }
            else
            {
                // Clearing path makes the label show only the failure text.
                path = "";
                validFolder = false;
                result = "No valid path loaded";
            }
            GameObject.Find("Canvas/Path").GetComponent<TextMeshProUGUI>().text = result + path;
            fe.ClearPathChange();
        }
        
    }

    public void CopyText()
    {
        // Skips empty names, unloaded projects and names already in the list. The new row goes at
        // the end, matching the entry CreateNewSection adds just before \end{document}.
        if (Field.text != "" && validFolder && !fm.CheckExistance(Field.text))
        {
            fm.CreateNewSection(Field.text);
            folders = fm.GetFolders();
            FolderAdded(Field.text);
            Field.text = "";
        }
    }

    public void SectionName()
    {
        if (SectionNameField.text != "" && validFolder)
        {
            // Works on the selected section; with none selected, FileManager finds no folder and
            // changes nothing.
            fm.SetSectionName(selected, SectionNameField.text);

            SectionNameField.text = "";

        }
    }

    public void DeleteSelected()
    {
        if (selected != "")
        {
            fm.DeleteSection(selected);
            folders = fm.GetFolders();
            GameObject.Find("Canvas/Data/Selected").GetComponent<TextMeshProUGUI>().text = "No section selected";

            Destroy(GameObject.Find("Canvas/Search Panel/Panel/" + selected));
            selected = "";

        }
    }

    private void FolderAdded(string f)
    {
        GameObject go = Instantiate(folderPrefab);
        go.transform.SetParent(folderContainer, false);
        // The row is named after the section so that GameObject.Find with Canvas/Search
        // Panel/Panel/ plus the name can reach it.
        go.name = f;

        go.transform.Find("FolderButton").GetComponent<Button>().onClick.AddListener(() => ShowData(f));
        go.transform.Find("FolderButton/Text (TMP)").GetComponent<TextMeshProUGUI>().text = f;

        go.transform.Find("Up").GetComponent<Button>().onClick.AddListener(() => UpInd(go));
        go.transform.Find("Down").GetComponent<Button>().onClick.AddListener(() => DownInd(go));
    }

    /// <summary>
    /// Moves a row up by moving the row above it down in Informe.tex, then swapping the rows. indx
    /// &gt; 1 keeps rows off index 0.
    /// </summary>
    private void UpInd(GameObject go)
    {
        int indx = go.transform.GetSiblingIndex();
        if (indx > 1)
        {
            var prevRow = GameObject.Find("Canvas/Search Panel/Panel/").transform.GetChild(indx-1);
            fm.MoveSectionDown(prevRow.name);
            go.transform.SetSiblingIndex(indx - 1);
        }
    }

    private void DownInd(GameObject go)
    {
        int indx = go.transform.GetSiblingIndex();
        // This upper bound assumes the container holds one row per entry in folders.
        if (indx < folders.Length-1)
        {
            go.transform.SetSiblingIndex(indx + 1);
            fm.MoveSectionDown(go.name);
        }
    }

    private void ShowData(string name) 
    {
        selected = name;
        GameObject.Find("Canvas/Data/Selected").GetComponent<TextMeshProUGUI>().text = name;
        var stateC = GameObject.Find("Canvas/Data/State").GetComponent<TextMeshProUGUI>();
        // GetFolderState is true when the section file has an uncommented \begin{document}.
        if (fm.GetFolderState(name))
            stateC.text = "Standalone mode.";
        else
            stateC.text = "Attached to Inform.";
    }

    public void AttachToInformAll()
    {
        if (validFolder)
        {
            if (folders.Length != 0)
            {
                foreach (var item in folders)
                {
                    // Sections already attached make SetBeginDocOff return false and are left
                    // unchanged.
                    fm.SetBeginDocOff(item.Substring(path.Length + 1));
                }
                if (selected != "")
                {
                    var stateC = GameObject.Find("Canvas/Data/State").GetComponent<TextMeshProUGUI>();
                    stateC.text = "Attached to Inform.";
                }
            }
            
        }
    }

    public void StandAloneAll()
    {
        if (validFolder)
        {
            if(folders.Length != 0)
            {
                foreach (var item in folders)
                {
                    fm.SetBeginDocOn(item.Substring(path.Length + 1));
                }
                if (selected != "")
                {
                    var stateC = GameObject.Find("Canvas/Data/State").GetComponent<TextMeshProUGUI>();
                    stateC.text = "Standalone mode.";
                }
            }
            
        }
    }

    public void SwitchMode()
    {
        if (selected != "")
        {
            // Toggles the selected section to the other mode and updates the label to match.
            bool state = fm.GetFolderState(selected);
            TextMeshProUGUI stateC = GameObject.Find("Canvas/Data/State").GetComponent<TextMeshProUGUI>();
            if (state)
            {
                fm.SetBeginDocOff(selected);
                stateC.text = "Attached to Inform.";
            }
            else
            {
                fm.SetBeginDocOn(selected);
                stateC.text = "Standalone mode.";
            }
        }
    }


    public void CleanSearch()
    {
        foreach (Transform child in folderContainer)
        {
            Destroy(child.gameObject);
        }
        // The selection is cleared too, since its row is being removed.
        selected = "";
    }
}
