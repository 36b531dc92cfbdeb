// Stand-in for the System.Windows.Forms file dialogs used by IntelliWriterWindows/src/Program.cs.
// Windows Forms runs here only under Mono, where MonoGame does not load, so this small assembly of the
// same name holds only the members Program.cs calls and hands each dialog on to Debian's zenity.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace System.Windows.Forms
{
    public enum DialogResult
    {
        OK,
        Cancel
    }

    public abstract class FileDialog
    {
        public bool AddExtension { get; set; }
        public string FileName { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }

        protected virtual IEnumerable<string> ExtraArguments()
        {
            yield break;
        }

        public DialogResult ShowDialog()
        {
            var start = new ProcessStartInfo("zenity") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add("--file-selection");
            foreach (var argument in ExtraArguments())
            {
                start.ArgumentList.Add(argument);
            }

            var initial = Path.Combine(InitialDirectory, FileName ?? string.Empty);
            if (initial.Length > 0)
            {
                // A trailing separator makes zenity open the folder rather than preselect a file.
                start.ArgumentList.Add("--filename=" + (FileName == null ? initial + Path.DirectorySeparatorChar : initial));
            }

            // The filter is pairs of description and pattern: "txt files (*.txt)|*.txt|All files (*.*)|*.*".
            var filters = Filter.Split('|', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < filters.Length; i += 2)
            {
                start.ArgumentList.Add("--file-filter=" + filters[i] + " | " + filters[i + 1]);
            }

            using (var zenity = Process.Start(start))
            {
                var chosen = zenity.StandardOutput.ReadToEnd().TrimEnd('\n');
                zenity.WaitForExit();
                if (zenity.ExitCode != 0 || chosen.Length == 0)
                {
                    return DialogResult.Cancel;
                }

                if (AddExtension && !Path.HasExtension(chosen) && !File.Exists(chosen))
                {
                    chosen += Path.GetExtension(filters[1]);
                }

                FileName = chosen;
                return DialogResult.OK;
            }
        }
    }

    public class OpenFileDialog : FileDialog
    {
    }

    public class SaveFileDialog : FileDialog
    {
        public bool OverwritePrompt { get; set; }

        protected override IEnumerable<string> ExtraArguments()
        {
            yield return "--save";
            if (OverwritePrompt)
            {
                yield return "--confirm-overwrite";
            }
        }
    }
}
