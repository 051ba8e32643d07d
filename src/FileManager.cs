/*
 * Edits a LaTeX project on disk. Its root holds an Informe folder with Header.tex and Informe.tex,
 * an Ejercicio-N template folder, and one folder per section holding a .tex file of the same name.
 * The other methods need SetPath and SearchFolders to have run first, since they look sections up
 * by full path in folders; beginState records, at the same index, whether that section's file has
 * an uncommented \begin{document}. Each file edit streams the file into a temporary copy, then
 * deletes the original and moves the copy into its place. Informe.tex entries are a heading line,
 * an \input line and a blank line, and the move, delete and rename methods rely on that layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FileManager : MonoBehaviour
{
    /// <summary>
    /// Header include and document markers searched for in section files. end also marks where new
    /// entries go and where the last entry stops in Informe.tex.
    /// </summary>
    static string inc = @"\input{../Informe/Header.tex}";
    static string begin = @"\begin{document}";
    static string end = @"\end{document}";
    /// <summary>
    /// Parallel lists: folders holds full section paths and beginState holds the standalone flag at
    /// the same index, so every add or remove touches both.
    /// </summary>
    private List<string> folders = new List<string>();
    private List<bool> beginState = new List<bool>();
    /// <summary>
    /// Project root without a trailing separator. Substring(path.Length) of a section path builds
    /// the section file name: root C:\R and section C:\R\Sec1 give \Sec1, so the file is
    /// C:\R\Sec1\Sec1.tex.
    /// </summary>
    public string path = "";

    void Start()
    {
    }

    /// <summary>
    /// Accepts a root only if both the Informe and Ejercicio-N subfolders exist. On success it
    /// clears the lists so SearchFolders can rebuild them; on failure path and the lists stay
    /// unchanged.
    /// </summary>
    public bool SetPath(string path_)
    {
        if(Directory.Exists(Path.Combine(path_, "Informe")) && Directory.Exists(Path.Combine(path_, "Ejercicio-N")))
        {
            path = path_;
            folders.Clear();
            beginState.Clear();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds each qualifying subfolder. It does not clear the lists, so it relies on SetPath having
    /// just cleared them.
    /// </summary>
    public void SearchFolders()
    {
        foreach (var item in Directory.GetDirectories(path))
        {
            if(CheckValidFolder(item))
            {
                folders.Add(item);
                beginState.Add(CheckBeginDocState(item));
            }
        }
    }

    /// <summary>
    /// Returns true when some line, after leading whitespace, starts with \begin{document}. A line
    /// written as %\begin{document} fails the test, so true reads as standalone mode. File.OpenText
    /// throws if the file is missing, which CheckValidFolder rules out for scanned folders.
    /// </summary>
    private bool CheckBeginDocState(string name)
    {
        StreamReader virdpooRead = File.OpenText(name + name.Substring(path.Length) + ".tex");
        string line;
        while ((line = virdpooRead.ReadLine()) != null)
        {
            if (line.TrimStart().StartsWith(begin))
            {
                virdpooRead.Close();
                return true;
            }
        }
        virdpooRead.Close();
        return false;
    }

    /// <summary>
    /// Rejects the .idea, Informe and Ejercicio-N folders by exact path comparison, and any folder
    /// that lacks its same-named .tex file.
    /// </summary>
    private bool CheckValidFolder(string folder)
    {
        string ignore1 = Path.Combine(path, ".idea");
        string ignore2 = Path.Combine(path, "Informe");
        string ignore3 = Path.Combine(path, "Ejercicio-N");

        if(folder == ignore1 || folder == ignore2 || folder == ignore3 || !File.Exists(folder + folder.Substring(path.Length) + ".tex"))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Switches a section to standalone, acting only when the folder is known and currently
    /// attached and returning false otherwise. It uncomments the header include and document
    /// markers in the section file, sets the flag to true, then comments out the section's heading
    /// and \input lines in Informe.tex.
    /// </summary>
    public bool SetBeginDocOn(string name_)
    {
        string atePath = Path.Combine(path, name_);
        int indx = folders.IndexOf(atePath);
        if(indx != -1  && !beginState[indx])
        {
            string atePathFile = atePath + atePath.Substring(path.Length) +".tex";
            string athePathTemp = atePath + atePath.Substring(path.Length) + "temp.tex";

            using (StreamWriter outputFile = File.AppendText(athePathTemp))
            {
                using (StreamReader virdpooRead = File.OpenText(atePathFile))
                {
                    string line;
                    while ((line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line.Contains(inc))
                        {
                            outputFile.WriteLine(inc); /* Fold file*/
                            line = virdpooRead.ReadLine();
                            outputFile.WriteLine(line); /* Skip line*/
                        }
                        else if(line.Contains(begin))
                        {
                            outputFile.WriteLine(begin); /* Fold file begin */
                            line = virdpooRead.ReadLine();
                            outputFile.WriteLine(line); /* Skip line*/
                        }
                        else if (line.Contains(end))
                        {
                            outputFile.WriteLine(end); /* Fold file end*/
                        }
                        else
                        {
                            outputFile.WriteLine(line);
                        }
                    }
                }
            }
            // Replace the original with the rewritten copy. beginState is only updated after the
            // section file is in place.
            File.Delete(atePathFile);
            File.Move(athePathTemp, atePathFile);

            beginState[indx] = true;

            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            string athePathTempMain = Path.Combine(path, "Informe", "tempI.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    // Reads one line ahead: thePrevLine is written only once the next line is
                    // known, so the heading just above the section's \input line can be commented.
                    // Example: \section{A} followed by \input{../A/A.tex} become %\section{A} and
                    // %\input{../A/A.tex}.
                    string thePrevLine = virdpooRead.ReadLine();
                    string aLine= "";
                    while (thePrevLine != null && (aLine = virdpooRead.ReadLine()) != null)
                    {
                        if(aLine.Contains(@"\input{../" + name_ + "/" + name_ + ".tex}"))
                        {
                            outputFile.WriteLine("%" + thePrevLine); /* Comment file*/
                            thePrevLine = aLine;
                            // Moves the look-ahead past the \input line, which the check below
                            // then writes in its commented form.
                            aLine = virdpooRead.ReadLine(); /* Comment lines*/
                        }

                        if(thePrevLine.Contains(@"\input{../" + name_ + "/" + name_ + ".tex}"))
                        {
                            
                            outputFile.WriteLine(@"%\input{../" + name_ + "/" + name_ + ".tex}"); /* Fold file*/
                        }
                        else
                        {
                            outputFile.WriteLine(thePrevLine);
                        }
                        thePrevLine = aLine;
                    }
                    // Writes the held line, which the loop stops before writing.
                    outputFile.WriteLine(thePrevLine); /* Last line */
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Mirror of SetBeginDocOn that returns a standalone section to attached mode, acting only when
    /// the folder is known and its flag is true. It puts % before the include and document markers
    /// in the section file. In Informe.tex it removes the first character of the heading above the
    /// section's \input and writes the \input line bare.
    /// </summary>
    public bool SetBeginDocOff(string name_)
    {
        string atePath = Path.Combine(path, name_);
        int indx = folders.IndexOf(atePath);
        if (indx != -1  && beginState[indx])
        {
            string atePathFile = atePath + atePath.Substring(path.Length) +".tex";
            string athePathTemp = atePath + atePath.Substring(path.Length) + "temp.tex";

            using (StreamWriter outputFile = File.AppendText(athePathTemp))
            {
                using (StreamReader virdpooRead = File.OpenText(atePathFile))
                {
                    string line;
                    while ((line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line.Contains(inc))
                        {
                            outputFile.WriteLine("%" + inc); /* Fold file*/
                            line = virdpooRead.ReadLine();
                            outputFile.WriteLine(line); /* Skip line*/
                        }else if(line.Contains(begin))
                        {
                            outputFile.WriteLine("%" + begin); /* Fold file begin */
                            line = virdpooRead.ReadLine();
                            outputFile.WriteLine(line); /* Skip line*/
                        }else if (line.Contains(end))
                        {
                            outputFile.WriteLine("%" + end); /* Fold file end*/
                        }
                        else
                        {
                            outputFile.WriteLine(line);
                        }
                    }
                }
            }
            File.Delete(atePathFile);
            File.Move(athePathTemp, atePathFile);

            beginState[indx] = false;

            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            string athePathTempMain = Path.Combine(path, "Informe", "tempI.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    string thePrevLine = virdpooRead.ReadLine();
                    string aLine= "";
                    while (thePrevLine != null && (aLine = virdpooRead.ReadLine()) != null)
                    {
                        if(aLine.Contains(@"\input{../" + name_ + "/" + name_ + ".tex}"))
                        {
                            // Drops the first character, which is the % for headings written by
                            // SetBeginDocOn or CreateNewSection.
                            outputFile.WriteLine(thePrevLine.Substring(1)); /* Uncomment file*/
                            thePrevLine = aLine;
                            aLine = virdpooRead.ReadLine(); /* Uncomment lines*/
                        }

                        if(thePrevLine.Contains(@"\input{../" + name_ + "/" + name_ + ".tex}"))
                        {
                            outputFile.WriteLine(@"\input{../" + name_ + "/" + name_ + ".tex}"); /* Remove line from fold*/
                        }
                        else
                        {
                            outputFile.WriteLine(thePrevLine);
                        }
                        thePrevLine = aLine;
                    }
                    outputFile.WriteLine(thePrevLine); /* Last line */
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates a section only when its folder does not exist yet, and returns false with no changes
    /// otherwise. It copies the Ejercicio-N template .tex and pend.jpg into name/ and
    /// Imagenes+name/ and records the section as standalone. It then adds the folder to
    /// \graphicspath in Header.tex and inserts a commented heading and \input before \end{document}
    /// in Informe.tex.
    /// </summary>
    public bool CreateNewSection(string name)
    {
        if(!Directory.Exists(Path.Combine(path, name)))
        {
            Directory.CreateDirectory(Path.Combine(path, name));
            Directory.CreateDirectory(Path.Combine(path, name, "Imagenes" + name));

            string atePath = Path.Combine(path, "Ejercicio-N", "Ejercicio-N.tex");
            string atePathImg = Path.Combine(path, "Ejercicio-N", "ImagenesEjercicioN", "pend.jpg"); /* Base test folder*/

            string atePathIn = Path.Combine(path, name, name + ".tex");
            string atePathImgIn = Path.Combine(path, name, "Imagenes" + name, "pend.jpg");

            File.Copy(atePath, atePathIn);
            File.Copy(atePathImg, atePathImgIn);

            folders.Add(Path.Combine(path, name));
            // Recorded as standalone to match the commented entries added to Informe.tex below;
            // the copied template is not scanned.
            beginState.Add(true);

            /* Edit preamble of main file*/

            string atePathPreamble = Path.Combine(path, "Informe", "Header.tex");
            string athePathTempPrm = Path.Combine(path, "Informe", "temp.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempPrm))
            {
                using (StreamReader virdpooRead = File.OpenText(atePathPreamble))
                {
                    string line;
                    while ((line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line.Contains("graphicspath"))
                        {
                            // Drops the line's last character, expected to be the closing brace,
                            // then appends the new path and that brace. Example:
                            // \graphicspath{{../A/}} becomes \graphicspath{{../A/}{../New/}}.
                            outputFile.WriteLine(line.Substring(0, line.Length-1) + @"{../" + name + @"/}}"); /* Fold file*/
                        }
                        else
                        {
                            outputFile.WriteLine(line);
                        }
                    }
                }
            }
            File.Delete(atePathPreamble);
            File.Move(athePathTempPrm, atePathPreamble);

            /* Edit main document*/

            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            // Reuses the name temp.tex. The earlier copy was already moved onto Header.tex, so
            // this starts a new file.
            string athePathTempMain = Path.Combine(path, "Informe", "temp.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    string line;
                    while ((line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line != end) 
                        {
                            outputFile.WriteLine(line); /* Fold file*/
                        }
                        else /* End document -> previous line*/
                        {
                            // Writes the three-line entry (heading, \input, blank) that
                            // DeleteSection and MoveSectionDown expect.
                            outputFile.WriteLine(@"%\section{" + name + "}"); /* Fold file*/
                            outputFile.WriteLine(@"%\input{../" + name + @"/" + name + ".tex}"); /* Fold file*/
                            outputFile.WriteLine("");
                            outputFile.WriteLine(line); /* Skip line*/
                        }
                    }
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes a section whose folder exists. It drops its list entries, deletes the folder
    /// recursively, strips {../name/} from \graphicspath, and removes its heading, \input and
    /// following line from Informe.tex.
    /// </summary>
    public bool DeleteSection(string name)
    {
        if (Directory.Exists(Path.Combine(path, name)))
        {
            int indx = folders.IndexOf(Path.Combine(path, name));
            folders.RemoveRange(indx,1);
            beginState.RemoveRange(indx,1);

            Directory.Delete(Path.Combine(path, name),true);

            /* Edit preamble of main file*/
            string atePathPreamble = Path.Combine(path, "Informe", "Header.tex");
            string athePathTempPrm = Path.Combine(path, "Informe", "temp.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempPrm))
            {
                using (StreamReader virdpooRead = File.OpenText(atePathPreamble))
                {
                    string line;
                    while ((line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line.Contains("graphicspath"))
                        {
                            string[] separator = new string[] { "{../" + name + "/}" };
                            string result = "";

                            // Splitting on {../name/} and joining the pieces removes every
                            // occurrence. Example: \graphicspath{{../A/}{../B/}} with name B
                            // becomes \graphicspath{{../A/}}.
                            foreach (string part in line.Split(separator,StringSplitOptions.None))
                            {
                                result += part;
                            }
                            outputFile.WriteLine(result); /* Fold file*/
                        }
                        else
                        {
                            outputFile.WriteLine(line);
                        }
                    }
                }
            }
            File.Delete(atePathPreamble);
            File.Move(athePathTempPrm, atePathPreamble);

            /* Edit main document*/
            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            string athePathTempMain = Path.Combine(path, "Informe", "temp.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    string thePrevLine = virdpooRead.ReadLine();
                    string line;
                    while (thePrevLine != null && (line = virdpooRead.ReadLine()) != null)
                    {
                        /* File header begin io fold*/
                        if (line.Contains(@"\input{../" + name + "/" + name + ".tex}")) 
                        {
                            line = virdpooRead.ReadLine();
                            line = virdpooRead.ReadLine();
                        }
                        else
                        {
                            outputFile.WriteLine(thePrevLine);
                        }
                        thePrevLine = line;
                    }
                    outputFile.WriteLine(thePrevLine); /* Last line */
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a new array, so callers can't change the list. The order is the scan order followed
    /// by creation order.
    /// </summary>
    public string[] GetFolders()
    {
        return folders.ToArray();
    }

    /// <summary>
    /// Checks the in-memory list, not the disk.
    /// </summary>
    public bool CheckExistance(string name_)
    {
        string atePath = Path.Combine(path, name_);
        if(folders.IndexOf(atePath) == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false both for attached sections and for names not in the list.
    /// </summary>
    public bool GetFolderState(string name)
    {
        string atePath = Path.Combine(path, name);
        int indx = folders.IndexOf(atePath);
        return (indx != -1 && beginState[indx]);
    }

    /// <summary>
    /// Replaces the line above the selected section's \input with \section{sectName}. The new
    /// heading gets a % when the \input line is commented, so it keeps the section's mode. Returns
    /// true whenever the folder is known, even if no line matched.
    /// </summary>
    public bool SetSectionName(string selected, string sectName)
    {
        string atePath = Path.Combine(path, selected);
        string foldLine = @"\input{../" + selected + "/" + selected  + ".tex}";
        string unfolLine = @"\section{" + sectName + "}";
        int indx = folders.IndexOf(atePath);

        if (indx != -1)
        {
            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            string athePathTempMain = Path.Combine(path, "Informe", "tempI.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    string thePrevLine = virdpooRead.ReadLine();
                    string aLine = "";
                    while (thePrevLine != null && (aLine = virdpooRead.ReadLine()) != null)
                    {
                        // The commented form is checked first because %\input{...} also contains
                        // the bare form.
                        if (aLine.Contains("%" + foldLine))
                        {
                            outputFile.WriteLine("%" + unfolLine); /*The change*/
                        }
                        else if (aLine.Contains(foldLine))
                        {
                            outputFile.WriteLine(unfolLine); /* The change */
                        }
                        else
                        {
                            outputFile.WriteLine(thePrevLine);
                        }
                        thePrevLine = aLine;
                    }
                    outputFile.WriteLine(thePrevLine); /* Last line */
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Puts the UI rows, named after each section, in the order of their \input lines in
    /// Informe.tex. count hands out consecutive sibling indexes from 0, one per match.
    /// </summary>
    public void SincOrders()
    {
        using (StreamReader virdpooRead = File.OpenText(Path.Combine(path, "Informe", "Informe.tex")))
        {
            string line = "";
            int count = 0;
            while ((line = virdpooRead.ReadLine()) != null)
            {
                // The Header.tex include also passes this test but matches no folder, since
                // Informe is never in the list.
                if(line.Contains("../") && line.Contains(".tex"))
                {
                    foreach(var folder in folders)
                    {
                        // Strips the root and separator, e.g. C:\R\Sec1 gives Sec1, which is the
                        // name of the row GameObject.
                        string folderName = folder.Substring(path.Length + 1);
                        if(line.Contains("/" + folderName + ".tex"))
                        {
                            GameObject.Find("Canvas/Search Panel/Panel/" + folderName).transform.SetSiblingIndex(count++);
                        }
                    }
                }
            }
            virdpooRead.Close();
        }
    }

    /// <summary>
    /// Swaps the named section's three-line entry with the entry after it. Example: \section{A},
    /// \input A, empty, \section{B}, \input B, empty, \end{document} becomes B's three lines
    /// followed by A's. If the entry is the last one before \end{document}, it is written back
    /// unchanged.
    /// </summary>
    public bool MoveSectionDown(string sectName)
    {
        int indx = folders.IndexOf(Path.Combine(path, sectName));

        if (indx != -1)
        {
            string athePathMainFile = Path.Combine(path, "Informe", "Informe.tex");
            string athePathTempMain = Path.Combine(path, "Informe", "tempI.tex");

            using (StreamWriter outputFile = File.AppendText(athePathTempMain))
            {
                using (StreamReader virdpooRead = File.OpenText(athePathMainFile))
                {
                    string thePrevLine = virdpooRead.ReadLine();
                    string aLine = "";
                    while (thePrevLine != null && (aLine = virdpooRead.ReadLine()) != null)
                    {
                        if (aLine.Contains(".tex") && aLine.Contains("/" + sectName + ".tex"))
                        {
                            // Consumes the blank line after the \input, then the next entry's
                            // heading or \end{document}.
                            string line = virdpooRead.ReadLine();
                            line = virdpooRead.ReadLine();

                            if (line != end) /* The last section stays before the end*/
                            {
                                outputFile.WriteLine(line); /*change line*/
                                // Copies the following entry's \input and blank line, then reads
                                // the line after that block.
                                line = virdpooRead.ReadLine();
                                outputFile.WriteLine(line); /*change line*/
                                line = virdpooRead.ReadLine();
                                outputFile.WriteLine(line); /*change line*/
                                line = virdpooRead.ReadLine();
                            }
                            
                            outputFile.WriteLine(thePrevLine);
                            // Adding \n restores the blank line consumed above.
                            outputFile.WriteLine(aLine + "\n");
                            
                            // The line read beyond the moved block becomes the held line, so the
                            // loop continues from there.
                            aLine = line;
                        }else
                        {
                            outputFile.WriteLine(thePrevLine);
                        }
                        thePrevLine = aLine;
                    }
                    outputFile.WriteLine(thePrevLine); /* Last line */
                }
            }
            File.Delete(athePathMainFile);
            File.Move(athePathTempMain, athePathMainFile);
            return true;
        }
        return false;
    }
}
