/*
 * Builds a window for choosing one sound for each announcement in a pack, then writes the pack as
 * a JSON file and a zip archive. The constructor lays out one label and one dropdown per entry of
 * FieldTypes in a grid, and the folder-taking constructor then fills those dropdowns from an
 * existing pack's JSON. Each dropdown carries a ComboBoxTag whose CustomFile marks a picked .ogg
 * file, and the list `controls` is how later handlers find the dropdowns again by name. Dropdown
 * and button handlers change those tags and selections. CreateButton_Click reads them back to
 * write the JSON, copy the custom files and build the zip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace MelbeRa {
    public partial class CustomAnnouncementPackCreator : Window {
        /// <summary>
        /// Entry 0 ("Title") is edited through a TextBox, so every loop over dropdowns starts at
        /// index 1. Each later entry is used three ways: as the label text, turned into a control
        /// name by ConvertFieldToName, and as the key in the pack's JSON.
        /// </summary>
        private readonly List<string> FieldTypes = new List<string> {
            "Title",
            
            "Captain Welcome",
            "Captain Descent",
            "Captain Turbulence",
            "Captain Delay",
            "Captain Point Of Interest",
            "Captain Do Not Disturb",
            "Captain Available",
            "Captain Request Food",
            "Captain Request Drink",
            "Captain Interphone Answer",
            "Captain Welfare Okay",
            "Captain Welfare Request Food",
            "Captain Welfare Request Drink",
            "Captain Emergency Standby",
            "Captain Emergency Stand Down",
            "Captain Emergency Evacuate",
            "Captain Emergency Divert",
            "Captain Event Ackowledge",
            
            "Flight Attendant Boarding",
            "Flight Attendant Boarding Complete",
            "Flight Attendant Safety Demo Audio",
            "Flight Attendant Safery Demo Video",
            "Flight Attendant Cabin Secure",
            "Flight Attendant After Take Off",
            "Flight Attendant Service Bar",
            "Flight Attendant Service Meal",
            "Flight Attendant Service Duty Free",
            "Flight Attendant Descent",
            "Flight Attendant After Landing",
            "Flight Attendant Disembark",
            "Flight Attendant Doors Automatic",
            "Flight Attendant Arm Doors",
            "Flight Attendant Doors Manual",
            "Flight Attendant Disarm Doors",
            "Flight Attendant Cabin Lights",
            "Flight Attendant Captain Welfare",
            "Flight Attendant Captain Welfare Okay",
            "Flight Attendant Captain Request",
            "Flight Attendant Captain Do Not Disturb",
            "Flight Attendant Captain Available",
            "Flight Attendant Interphone Answer",
            "Flight Attendant Emergency Landing",
            "Flight Attendant Emergency Ditching",
            "Flight Attendant Event Disruptive Passenger",
            "Flight Attendant Event Disruptive Passenger Escalate",
            "Flight Attendant Event Disruptive Passenger Resolved",
            "Flight Attendant Event Drunk Passenger",
            "Flight Attendant Event Late Baggage",
            "Flight Attendant Event Late Baggage Resolved",
            "Flight Attendant Event Medical",
            "Flight Attendant Event Medical Doctor Request",
            "Flight Attendant Event Medical Doctor Worse",
            "Flight Attendant Event Medical Doctor Resolved",
            "Flight Attendant Event Medical No Doctor",
            "Flight Attendant Event Oven Fire",
            "Flight Attendant Event Oven Fire Worse",
            "Flight Attendant Event Oven Fire Resolved",
            "Flight Attendant Event Slow Decompression",
            "Flight Attendant Event Smell In Cabin",
            "Flight Attendant Event Smell In Cabin Worse",
            "Flight Attendant Event Smell In Cabin Resolved",
            "Flight Attendant Event Smoke In Cabin",
            "Flight Attendant Event Smoke In Cabin Worse",
            "Flight Attendant Event Smoke In Cabin Resolved",
            
            "Gate Welcome",
            "Gate Wait",
            "Gate Boarding",
            "Gate Number 0",
            "Gate Number 1",
            "Gate Number 2",
            "Gate Number 3",
            "Gate Number 4",
            "Gate Number 5",
            "Gate Number 6",
            "Gate Number 7",
            "Gate Number 8",
            "Gate Number 9"
        };

        /// <summary>
        /// Offered in every field whose name starts with "Captain"; the final "Custom File..."
        /// entry is added after these.
        /// </summary>
        private readonly List<string> DefaultCaptainOptions = new List<string> {
            "Default"
        };

        /// <summary>
        /// Offered in every non-Captain field, Gate fields included, and in the change-all
        /// dropdown. Because all of these use the same list in the same order, one index names the
        /// same voice in each of them, which the change-all sync relies on.
        /// </summary>
        private readonly List<string> DefaultFlightAttendantOptions = new List<string> {
            "English US Male",
            "English US Female",
            "English UK Male",
            "English UK Female",
            "English AU Male",
            "English AU Female",
            "Arabic Male",
            "Arabic Female",
            "Dutch Male",
            "Dutch Female",
            "French Male",
            "French Female",
            "German Male",
            "German Female",
            "Greek Male",
            "Greek Female",
            "Hebrew Male",
            "Hebrew Female",
            "Italian Male",
            "Italian Female",
            "Mandarin Male",
            "Mandarin Female",
            "Portuguese (PT) Male",
            "Portuguese (PT) Female",
            "Spanish Male",
            "Spanish Female"
        };

        /// <summary>
        /// Holds the title TextBox first, then one dropdown per field in FieldTypes order. The
        /// change-all dropdown is not added, and DropDownClosed uses that to tell the two kinds
        /// apart.
        /// </summary>
        private readonly List<Control> controls = new List<Control>();
        private readonly Button createButton;
        private readonly Grid grid;
        /// <summary>
        /// Null for a new pack. In edit mode it holds the folder of the pack being edited, and
        /// saving then writes into that folder's parent.
        /// </summary>
        private readonly string Folder;

        /// <summary>
        /// Per-dropdown state kept in ComboBox.Tag. A CustomFile of null means a stock option is
        /// selected; otherwise it holds the full path of the chosen .ogg file.
        /// </summary>
        private class ComboBoxTag {
            public string Field;
            public ComboBox ComboBox;
            public string CustomFile;

            public ComboBoxTag(string field, ComboBox comboBox, string customFile) {
                Field = field;
                ComboBox = comboBox;
                CustomFile = customFile;
            }
        }

        /// <summary>
        /// Gives a string usable as a WPF element Name, e.g. "Captain Point Of Interest" becomes
        /// "Captain_Point_Of_Interest". Lookups through controls.Find must use the same conversion
        /// to find the control.
        /// </summary>
        private static string ConvertFieldToName(string field) {
            return field.Replace(" ", "_");
        }

        /// <summary>
        /// Relies on the last item always being the custom-file entry. Its text shows the chosen
        /// file's name, e.g. a CustomFile of "C:\audio\welcome.ogg" gives "Custom File...
        /// (welcome)".
        /// </summary>
        private static void UpdateComboBoxCustomFileName(ComboBox comboBox) {
            var tag = (ComboBoxTag)comboBox.Tag;

            if (tag.CustomFile != null) {
                var items = comboBox.Items;
                items[items.Count - 1] = "Custom File... (" + Path.GetFileNameWithoutExtension(tag.CustomFile) + ")";
            } else {
                var items = comboBox.Items;
                items[items.Count - 1] = "Custom File...";
            }
        }

        /// <summary>
        /// Builds the whole layout in code. Both constructors run this one first, so all controls
        /// exist before any pack is loaded into them.
        /// </summary>
        public CustomAnnouncementPackCreator() {
            InitializeComponent();
            // The window starts maximized. Width, Height, Left and Top give the size and place it
            // takes when restored, and Left and Top come from the saved settings.
            WindowState = WindowState.Maximized;
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
            Height = SystemParameters.WorkArea.Height;
            Left = Properties.Settings.Default.CustomAnnouncementPackCreatorLeft;
            Top = Properties.Settings.Default.CustomAnnouncementPackCreatorTop;
            ResizeMode = ResizeMode.CanResizeWithGrip;

            var mainStackPanel = new StackPanel {
                Orientation = Orientation.Vertical
            };
            WindowGrid.Children.Add(mainStackPanel);

            var titleStackPanel = new StackPanel {
                Orientation = Orientation.Horizontal
            };
            mainStackPanel.Children.Add(titleStackPanel);

            var titleLabel = new Label {
                Content = "Title",
                FontFamily = new FontFamily("Groteska Regular"),
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cccccc")),
                FontSize = 14
            };
            titleStackPanel.Children.Add(titleLabel);

            var titleTextBox = new TextBox {
                Name = ConvertFieldToName("Title"),
                Text = "Custom Announcement Pack",
                Width = 500,
                Style = (Style)FindResource("CustomTextBoxStyle"),
                TextAlignment = TextAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            titleTextBox.TextChanged += TitleTextBox_TextChanged;
            titleTextBox.GotFocus += TitleTextBox_GotFocus;
            titleStackPanel.Children.Add(titleTextBox);
            controls.Add(titleTextBox);

            // With 78 entries, Math.Ceiling(78 / 26.0) is 3, giving three column sets of 26 rows.
            var numColumnSets = (int)Math.Ceiling(FieldTypes.Count / 26.0f);

            grid = new Grid();

            // Each column set takes two grid columns: an even one for labels and the odd one after
            // it for dropdowns.
            for (int i = 0; i < numColumnSets * 2; ++i) {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int i = 0; i < 26; i++) {
                grid.RowDefinitions.Add(new RowDefinition());
            }

            // Starts at 1 to skip "Title". Tracing the 78 entries: set 0 gets items 1-26, set 1
            // gets 27-52, and set 2 gets 53-77 in rows 0-24, leaving its last row empty.
            int itemIndex = 1;
            for (int colSet = 0; colSet < numColumnSets; colSet++) {
                // The row counter and itemIndex advance together, and the second test stops the
                // last set early once the list runs out.
                for (int row = 0; row < 26 && itemIndex < FieldTypes.Count; row++, itemIndex++) {
                    var field = FieldTypes[itemIndex];

                    var label = new Label {
                        Content = field,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cccccc")),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Width = Double.NaN,
                        FontFamily = new FontFamily("Groteska Regular"),
                        FontSize = 14
                    };
                    label.SetValue(Grid.RowProperty, row);
                    label.SetValue(Grid.ColumnProperty, colSet * 2);
                    grid.Children.Add(label);

                    var comboBox = new ComboBox {
                        Name = ConvertFieldToName(field),
                        Style = (Style)FindResource("CustomComboBoxStyle"),
                        Width = Double.NaN,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    // The option list follows the name's start, so "Flight Attendant Captain
                    // Welfare" still gets the flight attendant voices.
                    if (field.StartsWith("Captain")) {
                        foreach (var captainOption in DefaultCaptainOptions) {
                            comboBox.Items.Add(captainOption);
                        }
                    } else {
                        foreach (var attendantOption in DefaultFlightAttendantOptions) {
                            comboBox.Items.Add(attendantOption);
                        }
                    }
                    // Always last, so UpdateComboBoxCustomFileName and the handlers can find it at
                    // Items.Count - 1.
                    comboBox.Items.Add("Custom File...");

                    // The tag is set before SelectedIndex, so each dropdown carries a tag by the
                    // time any handler reads one.
                    comboBox.Tag = new ComboBoxTag(field, comboBox, null);

                    // Selects the first stock option, which is also what Reset restores.
                    comboBox.SelectedIndex = 0;
                    comboBox.DropDownClosed += ComboBox_DropDownClosed;

                    comboBox.SetValue(Grid.RowProperty, row);
                    comboBox.SetValue(Grid.ColumnProperty, colSet * 2 + 1);
                    comboBox.Margin = new Thickness(2);
                    grid.Children.Add(comboBox);

                    controls.Add(comboBox);
                }
            }

            mainStackPanel.Children.Add(grid);

            var changeAllFlightAttendantStackPanel = new StackPanel {
                Orientation = Orientation.Horizontal,
            };
            mainStackPanel.Children.Add(changeAllFlightAttendantStackPanel);

            var changeAllFlightAttendantLabel = new Label {
                Content = "Change All Non-Custom Flight Attendant Announcements",
                FontFamily = new FontFamily("Groteska Regular"),
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cccccc")),
                FontSize = 14
            };
            changeAllFlightAttendantStackPanel.Children.Add(changeAllFlightAttendantLabel);

            // The name's "cmbChangeAll" prefix is how DropDownClosed recognises this dropdown. It
            // has no tag and no "Custom File..." item.
            var changeAllFlightAttendantComboBox = new ComboBox {
                Name = "cmbChangeAllFlightAttendant",
                Style = (Style)FindResource("CustomComboBoxStyle")
            };

            // No SelectedIndex is set here, so this dropdown starts with nothing selected until
            // the user picks a voice.
            foreach (var attendantOption in DefaultFlightAttendantOptions) {
                changeAllFlightAttendantComboBox.Items.Add(attendantOption);
            }

            // Shares the per-field handler, which branches on the name prefix.
            changeAllFlightAttendantComboBox.DropDownClosed += ComboBox_DropDownClosed;
            changeAllFlightAttendantStackPanel.Children.Add(changeAllFlightAttendantComboBox);

            createButton = new Button {
                Content = "CREATE CUSTOM ANNOUNCEMENT PACK",
                Width = 400,
                Height = 30,
                FontFamily = new FontFamily("Groteska Bold"),
                FontSize = 14
            };
            createButton.Click += CreateButton_Click;
            mainStackPanel.Children.Add(createButton);

            var resetButton = new Button {
                Name = "ResetButton",
                Content = "RESET ALL TO DEFAULT",
                Width = 200,
                Height = 30,
                FontFamily = new FontFamily("Groteska Bold"),
                FontSize = 14
            };
            resetButton.Click += ResetButton_Click;
            mainStackPanel.Children.Add(resetButton);
        }

        /// <summary>
        /// Edit mode: after the layout is built, the existing pack's JSON is loaded from the given
        /// folder into the controls.
        /// </summary>
        public CustomAnnouncementPackCreator(string folder) : this() {
            this.Folder = folder;

            // The file must hold an object with a "PackX" key, and that pack must have a "Title";
            // the dictionary indexers throw KeyNotFoundException otherwise.
            var data = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(Path.Combine(folder, "CustomAnnouncementPack.json")));
            var pack = data["PackX"];

            ((TextBox)controls.Find(c => c.Name == ConvertFieldToName("Title"))).Text = pack["Title"];

            for (int i = 1; i < FieldTypes.Count; i++) {
                var field = FieldTypes[i];
                var comboBox = (ComboBox)controls.Find(c => c.Name == ConvertFieldToName(field));
                var tag = (ComboBoxTag)comboBox.Tag;

                // Fields missing from the JSON keep the default first option.
                if (pack.TryGetValue(field, out string value)) {
                    // A slash marks a custom file, matching the "folderName/file.ogg" form that
                    // CreateButton_Click writes. Only the file name is kept and joined to this
                    // folder, e.g. "My_Pack/welcome.ogg" gives "<folder>\welcome.ogg".
                    if (value.Contains('/')) {
                        tag.CustomFile = Path.Combine(folder, Path.GetFileName(value));
                        UpdateComboBoxCustomFileName(comboBox);
                        comboBox.SelectedIndex = comboBox.Items.Count - 1;
                    } else if (comboBox.Items.Contains(value)) {
                        // A stock name that is no longer in the list keeps the default selection.
                        comboBox.SelectedIndex = comboBox.Items.IndexOf(value);
                    }
                }
            }

            // Marks the window as editing. Saving then goes back beside the loaded folder instead
            // of asking for a location.
            createButton.Content = "SAVE";
        }

        /// <summary>
        /// Walks the visual tree depth first and calls the action on each descendant before that
        /// descendant's own children. The root passed in is not given to the action.
        /// </summary>
        public static void EnumVisual(Visual myVisual, Action<Visual> action) {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++) {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                action(childVisual);
                EnumVisual(childVisual, action);
            }
        }

        /// <summary>
        /// Handles both the per-field dropdowns and the change-all dropdown. Afterwards it
        /// recomputes column widths, because the selected text, such as a long custom file name,
        /// changes how wide a dropdown needs to be.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e) {
            var comboBox = (ComboBox)sender;

            // Closing the list without a selection does nothing, e.g. the change-all dropdown when
            // the user picked nothing.
            if (comboBox.SelectedIndex == -1)
                return;

            // Change-all copies its index into each matching field dropdown that has no custom
            // file. That works because all these dropdowns list the same options in the same
            // order.
            if (comboBox.Name.StartsWith("cmbChangeAll")) {
                if (comboBox.Name.Contains("Captain")) {
                    // Captain dropdown
                    foreach (var control in controls) {
                        if (control is ComboBox otherComboBox && control.Name.StartsWith("Captain") && control.Name != comboBox.Name && ((ComboBoxTag)otherComboBox.Tag).CustomFile == null) {
                            otherComboBox.SelectedIndex = comboBox.SelectedIndex;
                        }
                    }
                } else {
                    // Flight attendant dropdown
                    foreach (var control in controls) {
                        // Non-Captain means flight attendant and Gate dropdowns alike, and the
                        // Title TextBox is skipped by the ComboBox test.
                        if (control is ComboBox otherComboBox && !control.Name.StartsWith("Captain") && control.Name != comboBox.Name && ((ComboBoxTag)otherComboBox.Tag).CustomFile == null) {
                            otherComboBox.SelectedIndex = comboBox.SelectedIndex;
                        }
                    }
                }
            } else {
                var tag = (ComboBoxTag)comboBox.Tag;

                // The last item is the custom-file entry, so the file dialog opens each time it is
                // chosen, even if a file is already set.
                if (comboBox.SelectedIndex == comboBox.Items.Count - 1) {
                    var dialog = new CommonOpenFileDialog();
                    dialog.Filters.Add(new CommonFileDialogFilter("OGG Vorbis Files", "*.ogg"));

                    // Only .ogg files are offered by the dialog's filter.
                    if (dialog.ShowDialog(this) == CommonFileDialogResult.Ok) {
                        tag.CustomFile = dialog.FileName;
                        UpdateComboBoxCustomFileName(comboBox);
                        // Reselects the last entry after its text is replaced, so the renamed
                        // entry shows as the chosen one.
                        comboBox.SelectedIndex = comboBox.Items.Count - 1;
                    } else {
                        // Cancelling the dialog falls back to the first stock option and drops any
                        // earlier custom file.
                        comboBox.SelectedIndex = 0;
                        tag.CustomFile = null;
                        UpdateComboBoxCustomFileName(comboBox);
                    }
                } else {
                    // Choosing any stock option discards a previously picked custom file and
                    // restores the plain "Custom File..." text.
                    tag.CustomFile = null;
                    UpdateComboBoxCustomFileName(comboBox);
                }
            }

            // A field dropdown affects only its own column. The change-all dropdown is not in
            // controls and can change dropdowns in every column, so all odd columns 1, 3 and 5 are
            // redone.
            var columnIndices = new List<int>();
            if (controls.Contains(comboBox)) {
                columnIndices.Add((int)comboBox.GetValue(Grid.ColumnProperty));
            } else {
                for (int i = 0; i < grid.ColumnDefinitions.Count / 2; i++) {
                    columnIndices.Add(i * 2 + 1);
                }
            }

            foreach (var columnIndex in columnIndices) {
                var maxWidth = 0.0;
                for (var i = 0; i < controls.Count; i++) {
                    if (controls[i] is ComboBox otherComboBox && (int)otherComboBox.GetValue(Grid.ColumnProperty) == columnIndex) {
                        // Width is reset to auto before measuring at infinite size, so DesiredSize
                        // reflects the current content and not the last fixed width.
                        otherComboBox.Width = Double.NaN;
                        otherComboBox.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));

                        if (otherComboBox.DesiredSize.Width > maxWidth) {
                            maxWidth = otherComboBox.DesiredSize.Width;
                        }
                    }
                }

                // The column gets 10 units of slack beyond its widest dropdown, and every dropdown
                // in it is then set to that width. For example, desired widths of 120 and 180 give
                // a column of 190 and two dropdowns 180 wide.
                this.grid.ColumnDefinitions[columnIndex].Width = new GridLength(maxWidth + 10.0);

                for (var i = 0; i < controls.Count; i++) {
                    if (controls[i] is ComboBox otherComboBox && (int)otherComboBox.GetValue(Grid.ColumnProperty) == columnIndex) {
                        otherComboBox.Width = maxWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Returns each field dropdown to its first stock option and clears its custom file. The
        /// change-all dropdown is not in controls and keeps its selection.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e) {
            foreach (var control in controls) {
                if (control is ComboBox comboBox) {
                    var tag = (ComboBoxTag)comboBox.Tag;
                    // The count check avoids setting index 0 on an empty list; every field
                    // dropdown built here has at least its stock options and the custom-file
                    // entry.
                    if (comboBox.Items.Count > 0) {
                        comboBox.SelectedIndex = 0;
                    }
                    tag.CustomFile = null;
                    UpdateComboBoxCustomFileName(comboBox);
                }
            }
        }

        /// <summary>
        /// Save flow: derive a folder name from the title, build the JSON, write it into that
        /// folder, copy custom files there, then zip the folder.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e) {
            var title = ((TextBox)controls.Find(c => c.Name == ConvertFieldToName("Title"))).Text;
            // Spaces become underscores, then every character that is not an ASCII letter, digit
            // or underscore is removed. For example, "My Pack! 2" becomes "My_Pack!_2" and then
            // "My_Pack_2".
            var folderName = title.Replace(" ", "_");
            for (var i = 0; i < folderName.Length; ++i) {
                // Stepping i back after Remove makes the character that shifted into position i
                // get checked too.
                if (!char.IsAsciiLetterOrDigit(folderName[i]) && folderName[i] != '_') {
                    folderName = folderName.Remove(i, 1);
                    --i;
                }
            }
            // An empty folder name would put the pack into the picked folder itself.
            if (folderName.Length == 0) {
                MessageBox.Show("Please enter a title with letters or digits; the pack's folder is named after it.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Has the same "PackX" → field → value shape that the edit constructor reads.
            var pack = new Dictionary<string, string> { { "Title", title } };

            for (int i = 1; i < FieldTypes.Count; i++) {
                var field = FieldTypes[i];
                var comboBox = (ComboBox)controls.Find(c => c.Name == ConvertFieldToName(field));
                var tag = (ComboBoxTag)comboBox.Tag;

                if (tag.CustomFile != null) {
                    // Stored relative to the pack folder, e.g. "My_Pack/welcome.ogg". The edit
                    // constructor recognises the slash and keeps only the file name.
                    pack[field] = folderName + "/" + Path.GetFileName(tag.CustomFile);
                } else {
                    // A stock choice is stored as its display text, which the edit constructor
                    // looks up with Items.Contains.
                    pack[field] = comboBox.SelectedItem.ToString();
                }
            }

            var json = JsonSerializer.Serialize(new Dictionary<string, Dictionary<string, string>> { { "PackX", pack } }, new JsonSerializerOptions {
                WriteIndented = true
            });

            string zipDestPath;
            string folderDestPath;
            // In edit mode the pack folder is rebuilt as <parent of Folder>\<folderName>. If the
            // title is unchanged this is the loaded folder; a changed title gives a different
            // folder beside it.
            if (Folder != null) {
                // GetFullPath resolves the ".." so the result is a plain parent path.
                folderDestPath = Path.GetFullPath(Path.Combine(Folder, ".."));
            } else {
                var dialog = new CommonOpenFileDialog {
                    IsFolderPicker = true,
                    Title = "Select Folder to Save Custom Announcement Pack",
                };

                if (dialog.ShowDialog(this) != CommonFileDialogResult.Ok) {
                    return;
                }

                // The pack sits in a subfolder of the same name within it, with its zip beside
                // the pack.
                folderDestPath = dialog.FileName + "\\" + folderName + "\\";
            }
            // CreateDirectory does nothing if the folder already exists, so saving again over a
            // pack works.
            Directory.CreateDirectory(folderDestPath + "\\" + folderName);

            File.WriteAllText(folderDestPath + "\\" + folderName + "\\CustomAnnouncementPack.json", json);

            for (int i = 1; i < FieldTypes.Count; i++) {
                var field = FieldTypes[i];
                var comboBox = (ComboBox)controls.Find(c => c.Name == ConvertFieldToName(field));
                var tag = (ComboBoxTag)comboBox.Tag;

                if (tag.CustomFile != null) {
                    string destinationFile = $@"{folderDestPath}\{folderName}\{Path.GetFileName(tag.CustomFile)}";

                    // Skips files whose source path string equals the destination, e.g. a custom
                    // file loaded from this same pack folder. Other files overwrite any same-named
                    // file already there.
                    if (tag.CustomFile != destinationFile) {
                        File.Copy(tag.CustomFile, destinationFile, overwrite: true);
                    }
                }
            }

            zipDestPath = folderDestPath + "\\" + folderName + ".zip";
            // The archive holds only the pack's folder, under its own name, so a pack edited inside
            // Announcements does not pack its neighbours. It is built in a temp file that then
            // replaces the old zip.
            var tempZipDestPath = Path.GetTempFileName();

            try {
                // Deleting a file that does not exist does not throw. The temp file made by
                // GetTempFileName is removed because CreateFromDirectory will not write over an
                // existing file.
                File.Delete(zipDestPath);
                File.Delete(tempZipDestPath);

                // Passing true for includeBaseDirectory puts every entry under "folderName/"
                // inside the archive, the same prefix the JSON uses for custom file paths.
                ZipFile.CreateFromDirectory(folderDestPath + "\\" + folderName, tempZipDestPath, CompressionLevel.Optimal, true);
                // The finished archive is moved into place only after it was fully built.
                File.Move(tempZipDestPath, zipDestPath);

                MessageBox.Show("Successfully created/edited custom announcement pack.");
                Close();
            } catch (Exception ex) {
                MessageBox.Show("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Title text shows orange when there is text and white when it is empty.
        /// </summary>
        private void TitleTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            var textBox = (TextBox)sender;
            if (!string.IsNullOrEmpty(textBox.Text)) {
                textBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ED9833"));
            } else {
                textBox.Foreground = Brushes.White;
            }
        }

        /// <summary>
        /// Clears the placeholder title the first time the box gets focus; a title the user typed
        /// is left alone.
        /// </summary>
        private void TitleTextBox_GotFocus(object sender, RoutedEventArgs e) {
            var textBox = (TextBox)sender;

            if (textBox.Text == "Custom Announcement Pack") {
                textBox.Text = string.Empty;
                // Clearing the text fires TextChanged, which sets white for empty text, so orange
                // is set again here to make typed text appear orange.
                textBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ED9833"));
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            // Saves the window position when the window closes; the constructor reads it back.
            Properties.Settings.Default.CustomAnnouncementPackCreatorLeft = this.Left;
            Properties.Settings.Default.CustomAnnouncementPackCreatorTop = this.Top;
            // Save writes the settings out so the next window can start at this position.
            Properties.Settings.Default.Save();
        }
    }
}
