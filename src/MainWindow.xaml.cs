/*
 * Adds, updates and removes announcement packs inside an Announcements folder and keeps the PackN
 * entries of that folder's config.cfg in step with them. It also opens the custom pack creator,
 * toggles a version overlay and restores and saves its screen position through user settings.
 * Adding extracts a chosen zip, reads config.cfg as JSON only to count the PackN entries and find
 * one that already points at the pack, then edits the file as plain text lines, copying the entry
 * body from the pack's readme. Removing finds the entry the same way, cuts its lines, shifts later
 * PackN numbers down by one and deletes the pack's folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.ComponentModel;

namespace MelbeRa
{
    public partial class MainWindow : Window
    {
        private readonly string BaseTitle = "MelbeRa";
        /// <summary>
        /// Folder every pack handler works in: config.cfg sits at its root and each pack is
        /// expected in a subfolder named after it.
        /// </summary>
        private static readonly string p2AnnouncementsPath = Path.Combine(App.P2AppDataPath, "Announcements");

        public MainWindow()
        {
            InitializeComponent();

            // Values come from Window_Closing on the last run; each axis is checked on its own, so
            // a saved Left of 2500 on a 1920-wide virtual screen becomes 0 while a valid Top is
            // kept.
            this.Left = Properties.Settings.Default.MainWindowLeft;
            this.Top = Properties.Settings.Default.MainWindowTop;

            // Default to 0,0 if settings are invalid
            if (this.Left < 0 || this.Left >= SystemParameters.VirtualScreenWidth)
            {
                this.Left = 0;
            }
            if (this.Top < 0 || this.Top >= SystemParameters.VirtualScreenHeight)
            {
                this.Top = 0;
            }

            this.Title = BaseTitle;
        }

        /// <summary>
        /// Z toggles the overlay: a visible overlay is collapsed, otherwise the overlay is filled
        /// with fresh version text and shown.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Z)
            {
                if (VersionOverlayControl.Visibility == Visibility.Visible)
                {
                    VersionOverlayControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ShowVersionInfo();
                }
            }
        }

        private void ShowVersionInfo()
        {
            // A failure while reading the version is shown in a message box rather than thrown out
            // of the key handler.
            try
            {
                string version = GetApplicationVersion();
                string copyright = "Copyright 2025 Garberia";
                string extraInfo = "End User License Agreement available at: www.vendor.example";

                VersionOverlayControl.ShowVersionInfo(version, extraInfo, copyright);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error retrieving version information: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Tries three sources in order: the file's ProductVersion, then the informational version
        /// attribute, then the assembly version, falling back to "Unknown".
        /// </summary>
        private string GetApplicationVersion()
        {
            string exePath = Assembly.GetExecutingAssembly().Location;
            // Location is an empty string when the assembly is not loaded from its own file, as in
            // a single-file bundle, so only then are the attributes consulted.
            if (!string.IsNullOrEmpty(exePath))
            {
                // A file with no ProductVersion returns "Unknown" here and does not fall through
                // to the attribute checks.
                return FileVersionInfo.GetVersionInfo(exePath).ProductVersion ?? "Unknown";
            }

            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (version != null)
            {
                return version.InformationalVersion;
            }

            return assembly.GetName().Version?.ToString() ?? "Unknown";
        }

        /// <summary>
        /// The zip's file name decides the pack's folder name: picking "MyPack.zip" makes every
        /// later step look for Announcements\MyPack and for config entries whose paths begin with
        /// "MyPack/".
        /// </summary>
        private void btnAddAnnouncementPack_Click(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(p2AnnouncementsPath))
            {
                MessageBox.Show($"{p2AnnouncementsPath} does not exist. Please create the folder and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dialog = new CommonOpenFileDialog();
            dialog.Filters.Add(new CommonFileDialogFilter("Zip Files", ".zip"));
            dialog.DefaultDirectory = p2AnnouncementsPath;

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            string filePath = dialog.FileName;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            string folderName = Path.GetFileNameWithoutExtension(filePath);
            try
            {
                // Overwrite is on, so extracting a pack that is already present replaces its files
                // instead of failing.
                System.IO.Compression.ZipFile.ExtractToDirectory(filePath, p2AnnouncementsPath, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return;
            }

            string configPath = Path.Combine(p2AnnouncementsPath, "config.cfg");
            // config.cfg is expected to exist once the zip is extracted; a missing or unparsable
            // file is reported and nothing is changed.
            string configText;
            JsonElement root;
            try
            {
                configText = File.ReadAllText(configPath);
                // Trailing commas are accepted because the text edits below can leave a comma
                // after what becomes the last entry.
                var jsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true };
                root = JsonDocument.Parse(configText, jsonOptions).RootElement;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not read {configPath}: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check if the pack already exists in the config
            int foundIndex = -1;
            // After the scan, packNum holds the count of consecutive entries from Pack0, which is
            // also the number a new entry receives.
            int packNum = 0;
            while (true)
            {
                JsonElement pack;
                try
                {
                    // GetProperty throws KeyNotFoundException for a missing name, which ends the
                    // scan at the first gap: with Pack0, Pack1 and Pack3 present, the loop stops
                    // at Pack2 and packNum is 2.
                    pack = root.GetProperty($"Pack{packNum}");
                }
                catch (KeyNotFoundException)
                {
                    break;
                }

                if (foundIndex == -1)
                {
                    // Only the first value containing '/' is checked in each entry; its part
                    // before the first '/' decides whether this entry belongs to the pack, and
                    // either way the entry's remaining properties are skipped.
                    foreach (var property in pack.EnumerateObject())
                    {
                        if (property.Value.GetString()?.Contains('/') == true)
                        {
                            if (property.Value.GetString()?.Split('/', StringSplitOptions.None)[0] != folderName)
                            {
                                break;
                            }

                            foundIndex = packNum;
                            break;
                        }
                    }
                }

                packNum++;
            }

            // A new pack is refused once Pack0 to Pack24 exist, but an existing one can still be
            // updated at that count.
            if (packNum >= 25 && foundIndex == -1)
            {
                MessageBox.Show("Maximum number of announcement packs reached (25). Please remove an existing pack before adding a new one.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The pack's own folder is searched in this order and the first file found supplies
            // the entry body.
            string[] possibleFileNames = ["read me.txt", "readme.txt", "CustomAnnouncementPack.json"];
            string? readmeFile = null;
            foreach (var fileName in possibleFileNames)
            {
                string testPath = Path.Combine(p2AnnouncementsPath, folderName, fileName);
                if (File.Exists(testPath))
                {
                    readmeFile = testPath;
                    break;
                }
            }
            if (readmeFile == null)
            {
                MessageBox.Show($"None of the following files were found in the extracted folder: {string.Join(", ", possibleFileNames)}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var readmeFileText = File.ReadAllLines(readmeFile).ToList();
            // The entry body starts on the line after the first line containing "PackX".
            int startPackXReadme = readmeFileText.FindIndex(s => s.Contains("PackX"));
            if (startPackXReadme == -1)
            {
                MessageBox.Show("readme.txt does not contain a PackX description section.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            int startJsonIndex = startPackXReadme + 1;
            int endJsonIndex = readmeFileText.FindIndex(startJsonIndex, s => s.Contains('}'));
            if (endJsonIndex == -1)
            {
                MessageBox.Show("The PackX description section has no closing '}'.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var customPackInfo = readmeFileText.GetRange(startJsonIndex, endJsonIndex - startJsonIndex);

            // The file is split on the line ending it already uses so that its lines can be edited
            // as a list; WriteAllLines later joins them with the platform line ending.
            var config = configText.Split(configText.Contains("\r\n") ? "\r\n" : "\n", StringSplitOptions.None).ToList();

            if (foundIndex != -1)
            {
                // Everything between the PackN line and its closing '}' is replaced, so an
                // existing entry is updated in place and keeps its number. The line must start with
                // the quoted key, so a value such as "MyPack1/a.ogg" or a "Pack12" line is not taken.
                int insertIndex = config.FindIndex(s => s.Trim().StartsWith($"\"Pack{foundIndex}\"")) + 1;
                // Body lines are removed up to the entry's own '}' line, which stays and closes
                // the new body inserted above it.
                while (!config[insertIndex].Contains('}'))
                {
                    config.RemoveAt(insertIndex);
                }

                config.InsertRange(insertIndex, customPackInfo);
                File.WriteAllLines(configPath, config);
                MessageBox.Show($"Announcement pack {folderName} updated successfully!");
            }
            else
            {
                // The last '}' line is taken as the closing brace of the whole file and the last
                // '}' before it as the end of the final entry, so the new entry goes between them.
                int menuStart = config.FindLastIndex(s => s.Contains('}'));
                int lastProp = config.FindLastIndex(menuStart - 1, s => s.Contains('}'));

                // A comma is added when missing so the final entry is followed by a valid
                // separator once the new one is appended.
                if (!config[lastProp].EndsWith(','))
                {
                    config[lastProp] += ',';
                }

                // All three inserts use the same index, so each lands above the one before: the
                // header ends up first, then the body, then " }"; with lastProp at 10 and a
                // three-line body, the lines become 11 header, 12 to 14 body, 15 " }".
                config.Insert(lastProp + 1, " }");
                config.InsertRange(lastProp + 1, customPackInfo);
                config.Insert(lastProp + 1, $" \"Pack{packNum}\": {{");
                File.WriteAllLines(configPath, config);
                MessageBox.Show($"Announcement pack {folderName} added successfully!");
            }
        }

        /// <summary>
        /// The chosen folder's name identifies the pack; the matching entry is cut from config.cfg,
        /// later entries are renumbered and the folder of that name under Announcements is deleted.
        /// </summary>
        private void btnRemoveAnnouncementPack_Click(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(p2AnnouncementsPath))
            {
                MessageBox.Show(p2AnnouncementsPath + " does not exist. Please create the folder and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                DefaultDirectory = p2AnnouncementsPath
            };

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            string folderPath = dialog.FileName;
            string folderName = Path.GetFileName(folderPath);
            string configPath = Path.Combine(p2AnnouncementsPath, "config.cfg");
            string configText;
            JsonElement root;
            try
            {
                configText = File.ReadAllText(configPath);
                var jsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true };
                root = JsonDocument.Parse(configText, jsonOptions).RootElement;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not read {configPath}: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check if the pack already exists in the config
            int foundIndex = -1;
            int packNum = 0;
            while (true)
            {
                JsonElement pack;
                try
                {
                    pack = root.GetProperty($"Pack{packNum}");
                }
                catch (KeyNotFoundException)
                {
                    break;
                }

                if (foundIndex == -1)
                {
                    // Matching here is looser than when adding: a '/' value with another prefix
                    // moves on to the next property, and an entry also matches when its Title with
                    // spaces turned into underscores equals the folder name, so a Title of "My
                    // Pack" matches folder "My_Pack".
                    foreach (var property in pack.EnumerateObject())
                    {
                        var propertyValue = property.Value.GetString();
                        if (propertyValue?.Contains('/') == true)
                        {
                            if (propertyValue.Split('/', StringSplitOptions.None)[0] != folderName)
                            {
                                continue;
                            }

                            foundIndex = packNum;
                            break;
                        }

                        if (property.Name == "Title" && propertyValue?.Replace(' ', '_') == folderName)
                        {
                            foundIndex = packNum;
                            break;
                        }
                    }
                }

                packNum++;
            }

            if (foundIndex == -1)
            {
                MessageBox.Show("Announcement pack " + folderName + " not found in config.cfg.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var config = configText.Split(configText.Contains("\r\n") ? "\r\n" : "\n", StringSplitOptions.None).ToList();
            // Lines from the entry's header down to, but not including, its first '}' line are
            // removed; the RemoveAt after the loop then drops that closing line too.
            int removeIndex = config.FindIndex(s => s.Trim().StartsWith($"\"Pack{foundIndex}\""));
            while (!config[removeIndex].Contains('}'))
            {
                config.RemoveAt(removeIndex);
            }

            config.RemoveAt(removeIndex);

            // Renumber all subsequent packs
            for (var i = removeIndex; i < config.Count; i++)
            {
                // Each later header has its number lowered by one, keeping the names consecutive
                // for the scan: after removing Pack1 from Pack0 to Pack3, "Pack2" becomes "Pack1"
                // and "Pack3" becomes "Pack2".
                if (config[i].Trim().StartsWith("\"Pack"))
                {
                    // The text after the first "Pack" up to the next quote is the number, so
                    // "Pack12": { gives "12".
                    var numberStr = config[i].Split("Pack", StringSplitOptions.None)[1].Split('"', StringSplitOptions.None)[0];
                    var currentNum = int.Parse(numberStr);
                    var newNum = currentNum - 1;
                    config[i] = config[i].Replace(numberStr, newNum.ToString());
                }
            }

            File.WriteAllLines(configPath, config);
            // The pack's own folder in Announcements is deleted, not the picked one, and only after
            // config.cfg has been written, so a failed write leaves the pack files in place.
            Directory.Delete(Path.Combine(p2AnnouncementsPath, folderName), true);
            MessageBox.Show("Announcement pack " + folderName + " removed successfully!");
        }

        private void btnCreateCustomAnnouncementPack_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this window until the creator is closed.
            new CustomAnnouncementPackCreator().ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Read back by the constructor on the next start.
            Properties.Settings.Default.MainWindowLeft = this.Left;
            Properties.Settings.Default.MainWindowTop = this.Top;
            Properties.Settings.Default.Save();
        }

        private void btnEditCustomAnnouncementPack_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                DefaultDirectory = p2AnnouncementsPath
            };

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            // Only folders holding CustomAnnouncementPack.json are passed to the creator for
            // editing.
            if (!File.Exists(Path.Combine(dialog.FileName, "CustomAnnouncementPack.json")))
            {
                MessageBox.Show("CustomAnnouncementPack.json not found in the selected folder.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            new CustomAnnouncementPackCreator(dialog.FileName).ShowDialog();
        }

        private void btnLinkToManual_Click(object sender, RoutedEventArgs e)
        {
            string manualUrl = "https://www.vendor.example/assets/Garberia%20Announcement%20Hub%20Manual.pdf";
            try
            {
                // UseShellExecute lets the system open the address with its default handler; with
                // it off, the address would be treated as a program to start and that would fail.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = manualUrl,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not open the manual: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
