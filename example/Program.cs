// The start: it does only the engine's part for the scripts of src/. It builds the scene under the names that
// they look up, runs the frames, and hands typed clicks and text to them.
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Execute runs 60 frames of this length, so each command is followed by one second of
    /// Time.deltaTime.
    /// </summary>
    private const float FrameTime = 1f / 60f;
    /// <summary>
    /// Kept so that Print can tell the menu panel apart; it is the only object whose position is
    /// printed.
    /// </summary>
    private static Transform menuPanel;

    public static void Main()
    {
        BuildScene();
        Console.WriteLine("Commands: click PATH, type PATH TEXT");
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Execute(line);
            Console.Write(Screen());
        }
    }

    // Builds the scene anew and runs its first frame.
    public static void BuildScene()
    {
        // Tests call BuildScene again and again, and GameObject.Find takes the first match in the
        // roots list, so objects left from an earlier scene could be found instead of the new
        // ones.
        Engine.Clear();
        // The scripts share one root outside Canvas, so Screen never prints it, yet Engine.Frame
        // still reaches them because the object is active.
        GameObject scripts = new GameObject("Scripts");
        FileManager fm = scripts.AddComponent<FileManager>();
        FileExplorer fe = scripts.AddComponent<FileExplorer>();
        GameManager gm = scripts.AddComponent<GameManager>();
        MovPanel menu = scripts.AddComponent<MovPanel>();
        gm.fm = fm;
        gm.fe = fe;

        Transform canvas = new GameObject("Canvas").transform;
        // Starting text of the path label, which the tests expect to stay when an opened folder is
        // refused.
        Add(canvas, "Path").AddComponent<TextMeshProUGUI>().text = "No valid path loaded";
        AddButton(canvas, "Open", fe.OpenExplorer);
        gm.Field = Add(canvas, "Field").AddComponent<InputField>();
        AddButton(canvas, "Add", gm.CopyText);
        AddButton(canvas, "AttachAll", gm.AttachToInformAll);
        AddButton(canvas, "StandaloneAll", gm.StandAloneAll);
        AddButton(canvas, "Menu", menu.MoveMenu);
        menuPanel = Add(canvas, "Menu Panel").transform;
        menu.movingPanel = menuPanel;
        menu.upPanel = new GameObject("Menu Up").transform;
        // Menu Up sits at y 300 and Menu Down keeps the zero position, the two places the tests
        // see the menu panel take.
        menu.upPanel.position = new Vector3(0, 300, 0);
        menu.downPanel = new GameObject("Menu Down").transform;

        // The Data group is reached by paths such as Canvas/Data/Rename, so these names must match
        // the typed commands.
        Transform data = Add(canvas, "Data").transform;
        Add(data, "Selected").AddComponent<TextMeshProUGUI>().text = "No section selected";
        Add(data, "State").AddComponent<TextMeshProUGUI>();
        gm.SectionNameField = Add(data, "SectionNameField").AddComponent<InputField>();
        AddButton(data, "Rename", gm.SectionName);
        AddButton(data, "Delete", gm.DeleteSelected);
        AddButton(data, "Switch", gm.SwitchMode);
        // Rows are looked for under Canvas/Search Panel/Panel, and the tests read their order from
        // there.
        gm.folderContainer = Add(Add(canvas, "Search Panel").transform, "Panel").transform;

        GameObject prefabs = new GameObject("Prefabs");
        // Only the Prefabs root is inactive, so Find and Engine.Frame skip the template, while
        // Folder itself stays active and its Instantiate copies, which copy activeSelf, come out
        // active.
        prefabs.SetActive(false);
        gm.folderPrefab = Add(prefabs.transform, "Folder");
        Transform row = gm.folderPrefab.transform;
        // The template's buttons get no listener here, and the Button stub gives each copy a
        // fresh, empty onClick, so each copied row must be wired on its own.
        Add(AddButton(row, "FolderButton", null).transform, "Text (TMP)").AddComponent<TextMeshProUGUI>();
        AddButton(row, "Up", null);
        AddButton(row, "Down", null);
        Add(row, "Panel").AddComponent<Image>();
        // This first frame runs Start on every script before any command.
        Engine.Frame(FrameTime);
    }

    // Runs one typed command, then one second of frames.
    public static void Execute(string line)
    {
        // At most two parts, so the path may hold spaces: "click Canvas/Search
        // Panel/Panel/A/FolderButton" gives the path "Canvas/Search Panel/Panel/A/FolderButton".
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        if (words[0] == "click")
        {
            Button button = GameObject.Find(rest)?.GetComponent<Button>();
            if (button == null)
            {
                Console.WriteLine("No button at " + rest);
            }
            else
            {
                // A handler that throws is printed instead of ending the command loop, and the
                // frames below still run.
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        else if (words[0] == "type")
        {
            // The field's path ends at the first space while the text may hold more:
            // "Canvas/Data/SectionNameField Nuevo título" sets the text "Nuevo título".
            string[] field = rest.Split(' ', 2);
            InputField input = GameObject.Find(field[0])?.GetComponent<InputField>();
            if (input == null)
            {
                Console.WriteLine("No input field at " + field[0]);
            }
            else
            {
                input.text = field.Length > 1 ? field[1] : "";
            }
        }
        else
        {
            Console.WriteLine("Unknown command: " + line);
        }
        // These frames follow every command, even an unknown or failed one.
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame(FrameTime);
        }
    }

    // Each active object under Canvas, a line each, indented two spaces a level, with its text.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        Print(GameObject.Find("Canvas").transform, 0, screen);
        return screen.ToString();
    }

    private static void Print(Transform t, int level, StringBuilder screen)
    {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        // A label's text wins over an input field's; an object with neither prints its name alone.
        string text = t.GetComponent<TextMeshProUGUI>()?.text ?? t.GetComponent<InputField>()?.text;
        screen.Append(' ', 2 * level).Append(t.name);
        if (text != null)
        {
            screen.Append(": ").Append(text);
        }
        // Vector3.ToString rounds to whole numbers, giving for instance "Menu Panel (0, 300, 0)".
        if (t == menuPanel)
        {
            screen.Append(' ').Append(t.position);
        }
        screen.AppendLine();
        foreach (Transform child in t)
        {
            Print(child, level + 1, screen);
        }
    }

    private static GameObject Add(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        // This also takes the new object out of the scene roots and puts it last among the
        // parent's children.
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Button AddButton(Transform parent, string name, Action click)
    {
        Button button = Add(parent, name).AddComponent<Button>();
        if (click != null)
        {
            button.onClick.AddListener(click);
        }
        return button;
    }
}
