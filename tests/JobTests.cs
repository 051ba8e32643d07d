// One test a job of shared/JOBS.md, through the scene that the start builds, its clicks and its typed text.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so each gets its own temporary report folder; the
/// scene, Console input and quick links are static, hence parallel runs are off for the assembly.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// A standalone section; Switch comments out its header input and both document markers with %,
    /// and switching back must give this text exactly.
    /// </summary>
    private const string Section = "\\input{../Informe/Header.tex}\n\n\\begin{document}\n\nTexto.\n\\end{document}\n";
    private readonly string report = Directory.CreateTempSubdirectory("report").FullName;

    // A report folder whose sections are standalone, in the order given.
    private string MakeReport(params string[] sections)
    {
        // For MakeReport("A"), Header.tex gets \graphicspath{{../Ejercicio-N/}{../A/}} and
        // Informe.tex ends with %\section{A}, %\input{../A/A.tex}, a blank line and
        // \end{document}; Ejercicio-N, with its image, is the template that Add copies and has no
        // entry.
        Directory.CreateDirectory(Path.Combine(report, "Informe"));
        Directory.CreateDirectory(Path.Combine(report, "Ejercicio-N", "ImagenesEjercicioN"));
        File.WriteAllText(Path.Combine(report, "Ejercicio-N", "Ejercicio-N.tex"), Section);
        File.WriteAllText(Path.Combine(report, "Ejercicio-N", "ImagenesEjercicioN", "pend.jpg"), "jpg");
        File.WriteAllText(Path.Combine(report, "Informe", "Header.tex"),
            "\\documentclass{article}\n\\graphicspath{{../Ejercicio-N/}" + string.Concat(sections.Select(s => "{../" + s + "/}")) + "}\n");
        File.WriteAllText(Path.Combine(report, "Informe", "Informe.tex"), "\\input{Header.tex}\n\\begin{document}\n\n"
            + string.Concat(sections.Select(s => "%\\section{" + s + "}\n%\\input{../" + s + "/" + s + ".tex}\n\n")) + "\\end{document}\n");
        foreach (string s in sections)
        {
            Directory.CreateDirectory(Path.Combine(report, s, "Imagenes" + s));
            File.WriteAllText(Path.Combine(report, s, s + ".tex"), Section);
        }
        return report;
    }

    public void Dispose()
    {
        Directory.Delete(report, true);
    }

    /// <summary>
    /// The path is queued on Console.In so that the file browser stub reads it as the typed answer
    /// when Open is clicked.
    /// </summary>
    private static string Open(string path)
    {
        Program.BuildScene();
        Console.SetIn(new StringReader(path + "\n"));
        Program.Execute("click Canvas/Open");
        return Program.Screen();
    }

    private static string Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Execute(line);
        }
        return Program.Screen();
    }

    private static string[] Rows()
    {
        // Row names in sibling order; since Destroy detaches at once, a deleted row leaves this
        // list straight away.
        return GameObject.Find("Canvas/Search Panel/Panel").transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    private string Read(params string[] path)
    {
        return File.ReadAllText(Path.Combine(report, Path.Combine(path)));
    }

    [Fact]
    public void OpenListsSectionsInInformeOrder()
    {
        MakeReport("B", "C", "A", "B1");
        // A .git folder sits beside the sections, yet the rows must list only the four, in
        // Informe.tex order rather than by name.
        Directory.CreateDirectory(Path.Combine(report, ".git", "objects"));
        string screen = Open(report);

        Assert.Contains("Path: Current folder: " + report + "\n", screen);
        Assert.Equal(new[] { "B", "C", "A", "B1" }, Rows());
        // GameObject.Find skips inactive objects, so these nulls mean the first row's Up and Down
        // are hidden or gone, while later rows keep Down.
        Assert.Null(GameObject.Find("Canvas/Search Panel/Panel/B/Up"));
        Assert.Null(GameObject.Find("Canvas/Search Panel/Panel/B/Down"));
        Assert.NotNull(GameObject.Find("Canvas/Search Panel/Panel/C/Down"));
    }

    [Fact]
    public void OpenEmptyReportOrOneWithoutTemplate()
    {
        Assert.Contains("Path: Current folder: " + MakeReport() + "\n", Open(report));
        Assert.Empty(Rows());

        MakeReport("A");
        // Without the Ejercicio-N template the folder is refused and the label keeps its starting
        // text.
        Directory.Delete(Path.Combine(report, "Ejercicio-N"), true);

        Assert.Contains("Path: No valid path loaded\n", Open(report));
        Assert.Empty(Rows());
    }

    [Fact]
    public void SelectShowsNameAndState()
    {
        Open(MakeReport("A", "B"));
        // B's \begin is commented out on disk and the folder opened again, so the state shown
        // comes from the file's text.
        File.WriteAllText(Path.Combine(report, "B", "B.tex"), Section.Replace("\\begin", "%\\begin"));
        Open(report);

        string screen = Run("click Canvas/Search Panel/Panel/A/FolderButton");
        Assert.Contains("Selected: A\n", screen);
        Assert.Contains("State: Standalone mode.\n", screen);
        Assert.Contains("State: Attached to Inform.\n", Run("click Canvas/Search Panel/Panel/B/FolderButton"));
    }

    [Fact]
    public void AddCopiesTemplateAndAppendsSection()
    {
        Open(MakeReport("A"));

        // Add makes N/N.tex from the template, copies its image into ImagenesN, adds {../N/} to
        // \graphicspath and puts N's entry just before \end{document}.
        Run("type Canvas/Field N", "click Canvas/Add");

        Assert.Equal(Section, Read("N", "N.tex"));
        Assert.True(File.Exists(Path.Combine(report, "N", "ImagenesN", "pend.jpg")));
        Assert.Contains("\\graphicspath{{../Ejercicio-N/}{../A/}{../N/}}\n", Read("Informe", "Header.tex"));
        Assert.EndsWith("%\\section{N}\n%\\input{../N/N.tex}\n\n\\end{document}\n", Read("Informe", "Informe.tex"));
        Assert.Equal(new[] { "A", "N" }, Rows());
    }

    [Fact]
    public void AddWithEmptyOrExistingNameChangesNothing()
    {
        Open(MakeReport("A"));
        string informe = Read("Informe", "Informe.tex");

        // Add first with the field empty, then with an existing section's name; neither changes
        // Informe.tex or the rows.
        Run("click Canvas/Add", "type Canvas/Field A", "click Canvas/Add");

        Assert.Equal(informe, Read("Informe", "Informe.tex"));
        Assert.Equal(new[] { "A" }, Rows());
    }

    [Fact]
    public void RenameChangesSectionTitle()
    {
        Open(MakeReport("A", "B"));

        Run("click Canvas/Search Panel/Panel/B/FolderButton", "type Canvas/Data/SectionNameField Nuevo título", "click Canvas/Data/Rename");

        Assert.Contains("%\\section{A}\n%\\input{../A/A.tex}\n\n%\\section{Nuevo título}\n%\\input{../B/B.tex}\n", Read("Informe", "Informe.tex"));

        // After Switch the entry is uncommented, and a rename keeps it so.
        Run("click Canvas/Data/Switch", "type Canvas/Data/SectionNameField Otro", "click Canvas/Data/Rename");
        Assert.Contains("\n\\section{Otro}\n\\input{../B/B.tex}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void DeleteRemovesFolderEntriesAndRow()
    {
        Open(MakeReport("A", "B", "C"));

        // The rename before Delete means the title no longer matches the folder, yet no "B" may
        // remain anywhere in Informe.tex.
        string screen = Run("click Canvas/Search Panel/Panel/B/FolderButton", "type Canvas/Data/SectionNameField Otro", "click Canvas/Data/Rename", "click Canvas/Data/Delete");

        Assert.False(Directory.Exists(Path.Combine(report, "B")));
        Assert.Contains("\\graphicspath{{../Ejercicio-N/}{../A/}{../C/}}\n", Read("Informe", "Header.tex"));
        Assert.DoesNotContain("B", Read("Informe", "Informe.tex"));
        Assert.Equal(new[] { "A", "C" }, Rows());
        Assert.Contains("Selected: No section selected\n", screen);

        // C is now last, so Down leaves its entry last before \end{document}.
        Run("click Canvas/Search Panel/Panel/C/Down");
        Assert.EndsWith("%\\section{C}\n%\\input{../C/C.tex}\n\n\\end{document}\n", Read("Informe", "Informe.tex"));

        // The whole file is compared, so deleting the attached first section must leave no stray
        // line behind.
        Run("click Canvas/Search Panel/Panel/A/FolderButton", "click Canvas/Data/Switch", "click Canvas/Data/Delete");
        Assert.Equal("\\input{Header.tex}\n\\begin{document}\n\n%\\section{C}\n%\\input{../C/C.tex}\n\n\\end{document}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void UpAndDownSwapRowsAndEntriesButFirstStaysFirst()
    {
        Open(MakeReport("A", "B", "C"));

        // C moves from third to second in both the rows and Informe.tex; the next Up does nothing
        // because the first row stays first.
        Run("click Canvas/Search Panel/Panel/C/Up");
        Assert.Equal(new[] { "A", "C", "B" }, Rows());
        Assert.Contains("{../A/A.tex}\n\n%\\section{C}\n%\\input{../C/C.tex}\n\n%\\section{B}\n%\\input{../B/B.tex}\n", Read("Informe", "Informe.tex"));

        Run("click Canvas/Search Panel/Panel/C/Up");
        Assert.Equal(new[] { "A", "C", "B" }, Rows());

        Run("click Canvas/Search Panel/Panel/C/Down", "click Canvas/Search Panel/Panel/C/Down");
        Assert.Equal(new[] { "A", "B", "C" }, Rows());
        Assert.EndsWith("%\\section{B}\n%\\input{../B/B.tex}\n\n%\\section{C}\n%\\input{../C/C.tex}\n\n\\end{document}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void MoveKeepsLastEntryBeforeEndAndMovesAttachedByWholeName()
    {
        // D is the last entry, B1 starts with B's name, and Z has a section file with no
        // Informe.tex or \graphicspath entry.
        MakeReport("A", "B", "C", "B1", "D");
        Directory.CreateDirectory(Path.Combine(report, "Z"));
        File.WriteAllText(Path.Combine(report, "Z", "Z.tex"), Section);
        Open(report);
        Run("click Canvas/AttachAll");
        string informe = Read("Informe", "Informe.tex");

        // Down on the last row leaves the file byte for byte the same.
        Run("click Canvas/Search Panel/Panel/D/Down");
        Assert.Equal(informe, Read("Informe", "Informe.tex"));

        // C swaps with B alone; B1 stays after B, so only the entry named exactly B moves.
        Run("click Canvas/Search Panel/Panel/C/Up");
        Assert.Contains("\\section{C}\n\\input{../C/C.tex}\n\n\\section{B}\n\\input{../B/B.tex}\n\n\\section{B1}\n\\input{../B1/B1.tex}\n\n\\section{D}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void SwitchAttachesAndDetachesSelected()
    {
        Open(MakeReport("A"));

        string screen = Run("click Canvas/Search Panel/Panel/A/FolderButton", "click Canvas/Data/Switch");
        Assert.Contains("State: Attached to Inform.\n", screen);
        // Attaching comments out the header input and both document markers in A.tex and
        // uncomments A's pair in Informe.tex.
        Assert.Equal("%\\input{../Informe/Header.tex}\n\n%\\begin{document}\n\nTexto.\n%\\end{document}\n", Read("A", "A.tex"));
        Assert.Contains("\n\\section{A}\n\\input{../A/A.tex}\n", Read("Informe", "Informe.tex"));

        Assert.Contains("State: Standalone mode.\n", Run("click Canvas/Data/Switch"));
        Assert.Equal(Section, Read("A", "A.tex"));
        Assert.Contains("\n%\\section{A}\n%\\input{../A/A.tex}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void AttachedSectionStaysAttachedWhenOpenedAgain()
    {
        Open(MakeReport("A"));
        Run("click Canvas/Search Panel/Panel/A/FolderButton", "click Canvas/Data/Switch");

        // Opening again rebuilds the scene, so the attached state must be read back from the
        // files.
        Open(report);

        Assert.Contains("State: Attached to Inform.\n", Run("click Canvas/Search Panel/Panel/A/FolderButton"));
    }

    [Fact]
    public void AttachAllAndStandaloneAllSwitchEverySection()
    {
        Open(MakeReport("A", "B"));

        Run("click Canvas/AttachAll");
        Assert.DoesNotContain("%", Read("Informe", "Informe.tex"));
        Assert.Contains("%\\begin{document}", Read("B", "B.tex"));

        Run("click Canvas/StandaloneAll");
        Assert.Equal(Section, Read("A", "A.tex"));
        Assert.Contains("%\\section{B}\n%\\input{../B/B.tex}\n", Read("Informe", "Informe.tex"));
    }

    [Fact]
    public void AttachAllReachesSectionAddedAfterOpening()
    {
        Open(MakeReport("A"));

        // N is added, selected and attached in one run, so AttachAll must reach a section made
        // after Open and refresh the selected one's state.
        string screen = Run("type Canvas/Field N", "click Canvas/Add", "click Canvas/Search Panel/Panel/N/FolderButton", "click Canvas/AttachAll");

        Assert.Contains("\\section{N}\n\\input{../N/N.tex}\n", Read("Informe", "Informe.tex"));
        Assert.Contains("%\\begin{document}", Read("N", "N.tex"));
        Assert.Contains("State: Attached to Inform.\n", screen);
    }

    [Fact]
    public void MenuSlidesDownAndBack()
    {
        Program.BuildScene();

        // After BuildScene's single frame the panel is at y 300; each click with its second of
        // frames brings it to 0 and back, as rounded by Vector3.ToString.
        Assert.Contains("Menu Panel (0, 300, 0)\n", Program.Screen());
        Assert.Contains("Menu Panel (0, 0, 0)\n", Run("click Canvas/Menu"));
        Assert.Contains("Menu Panel (0, 300, 0)\n", Run("click Canvas/Menu"));
    }
}
