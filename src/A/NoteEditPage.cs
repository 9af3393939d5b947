/*
 * Edits one note identified by bmz, group and detector. The constructor lays out an editor and two
 * flag switches inside a SettingsFrame. LoadNote then fetches the note from project.Api, and
 * UpdateView copies it into the controls on the main thread. The frame's buttons go to OnSave,
 * OnDelete and OnCancel. Saving, a confirmed delete and cancelling close the editor through the
 * launcher. Saving and deleting write back through SetNoteAsync using the keys and id stored on
 * the loaded note. When _boIsWartungsBox is set, zone notes also get a test-mode switch that sends
 * TestMeldung or StopMeldung for the element held in Common.revisionElement.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using IrasBasic.Api;
using IrasBasic;
using ZenteRen;

namespace A
{
    internal sealed class NoteEditPage : ContentPage
    {
        /// <summary>
        /// Assigned through the ref argument of FormHelpers.AddHorizontalMyEditor in the
        /// constructor; the two flag switches below are filled the same way.
        /// </summary>
        private MyEditor noteEditor;

        private Switch firstFlagSwitch;

        private Switch secondFlagSwitch;

        /// <summary>
        /// Stays null unless the constructor's test-mode branch runs, so UpdateView checks it
        /// before use.
        /// </summary>
        private Switch testModeSwitch;

        private INotificationEditLauncher launcher;

        private Grid contentGrid;

        /// <summary>
        /// Null until GetNoteAsync in LoadNote returns; UpdateView reads it, and ApplyInputToNote
        /// overwrites its text and Flags.
        /// </summary>
        private Note note;

        private IrasProject project;

        private SettingsFrame frame;

        /// <summary>
        /// The layout is built at once, but the note arrives later through LoadNote, so the
        /// controls start empty until UpdateView fills them.
        /// </summary>
        public NoteEditPage(INotificationEditLauncher notificationEditLauncher, int bmz, long group, int detector, IrasProject irasProject)
        {
            launcher = notificationEditLauncher;
            project = irasProject;
            Grid grid = new Grid
            {
                RowSpacing = 3.0,
                ColumnSpacing = 3.0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Star)
            });
            grid.VerticalOptions = LayoutOptions.FillAndExpand;
            NavigationPage.SetHasNavigationBar(this, false);
            // Text colour passed to every label and control row below, except the red label in the
            // else-if branch.
            Color color = UniColor.RGB(64, 64, 64);
            frame = new SettingsFrame();
            grid.Children.Add(frame);
            Content = grid;
            // The frame's buttons are reused as they are named: the screen-lock image saves, the
            // task-bar image deletes and the skip button cancels.
            frame.ScreenLockImageClicked += OnSave;
            frame.TaskBarImageClicked += OnDelete;
            frame.SkipTheSettingsButtonClicked += OnCancel;
            contentGrid = new Grid
            {
                RowSpacing = 2.0,
                ColumnSpacing = 2.0
            };
            // Widths are proportional: 30/450 ≈ 0.067 star beside 1 star gives the first column
            // 0.067/1.067 ≈ 6.25% of the width.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(30.0 / 450.0, GridUnitType.Star)
            });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            // Six rows by default, a 0.015-star top row, four auto rows and a 0.2-star row,
            // matching rows 0 to 5 filled below.
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.015, GridUnitType.Star)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.2, GridUnitType.Star)
            });
            // Three extra rows for the test-mode block at rows 6 to 8. They are added whenever
            // detector is 0 and _boIsWartungsBox is set, even when the later condition fails
            // because group is 0 or below.
            if (detector == 0)
            {
                if (project.Api._boIsWartungsBox)
                {
                    contentGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1.0, GridUnitType.Auto)
                    });
                    contentGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1.0, GridUnitType.Auto)
                    });
                    contentGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(0.2, GridUnitType.Star)
                    });
                }
            }
            frame.VerticalOptions = LayoutOptions.FillAndExpand;
            frame.ScrollView.Content = contentGrid;
            // Row indices must follow the RowDefinitions above in order. Spacer rows from FormHelpers.AddHorizontalSeperator
            // take the star-sized heights.
            int row = 0;
            FormHelpers.AddHorizontalSeperator(contentGrid, row++);
            FormHelpers.AddHorizontalMyEditor(contentGrid, Txt.Get((Text)4), "Main", FormHelpers.MyFont, color, ref noteEditor, row++);
            FormHelpers.AddHorizontalSeperator(contentGrid, row++);
            FormHelpers.AddHorizontalSwithcLine(contentGrid, Txt.Get((Text)8), FormHelpers.MyFont, color, ref firstFlagSwitch, null, row++);
            FormHelpers.AddHorizontalSwithcLine(contentGrid, Txt.Get((Text)9), FormHelpers.MyFont, color, ref secondFlagSwitch, null, row++);
            FormHelpers.AddHorizontalSeperator(contentGrid, row++);
            // Both branches need group > 0, detector 0 and _boIsWartungsBox. The revision state
            // alone decides between the label, separator and switch at rows 6 to 8 and the single
            // red label at row 6.
            if (group > 0L && detector == 0 && project.Api.GetRevisionState() == RevisionState.Running && project.Api._boIsWartungsBox)
            {
                FormHelpers.AddLable(contentGrid, Txt.Get((Text)41), FormHelpers.MyFont, color, row++);
                FormHelpers.AddHorizontalSeperator(contentGrid, row++);
                FormHelpers.AddHorizontalSwithcLine(contentGrid, Txt.Get((Text)42), FormHelpers.MyFont, color, ref testModeSwitch, null, row++);
                // Only this branch subscribes Toggled, so commands can be sent only when the
                // switch exists.
                testModeSwitch.Toggled += new EventHandler<ToggledEventArgs>(this.OnTestModeToggled);
            }
            else if (group > 0L && detector == 0 && project.Api.GetRevisionState() != RevisionState.Running && project.Api._boIsWartungsBox)
            {
                FormHelpers.AddLable(contentGrid, Txt.Get((Text)49), FormHelpers.MyFont, Color.Red, row++);
            }
            // bmz, group and detector go only to LoadNote and are not kept in fields.
            LoggedAsync.Do(() => LoadNote(bmz, group, detector));
        }

        /// <summary>
        /// async void cannot be awaited by callers, so the view update is chained here after the
        /// fetch.
        /// </summary>
        private async void LoadNote(int bmz, long group, int detector)
        {
            try
            {
                if (project == null || project.Api == null)
                {
                    // Returning here leaves note null. OnSave and OnDelete check for null.
                    return;
                }
                frame.ShowCoverView(true, "black");
                note = await project.Api.GetNoteAsync(bmz, group, detector);
                // Control properties are set through the main-thread dispatch, whichever thread
                // this continuation runs on.
                UpdateViewOnMainThread();
            }
            catch (Exception ex)
            {
                // Not rethrown: nothing awaits this method, so a rethrow would end the app.
                Console.WriteLine("RevisionNotizenSeitePage: " + ex.Message + " " + ex.StackTrace);
            }
        }

        private async void OnTestModeToggled(object sender, ToggledEventArgs e)
        {
            // Test-mode commands act on the element cached in Common.revisionElement, not on the note's bmz, group
            // or detector. They are sent only when that element is a zone (melder 0).
            JSONRevisionOverviewElement element = Common.revisionElement;
            if (element != null)
            {
                if (element.melder == 0)
                {
                    if (project.Api._boIsWartungsBox)
                    {
                        // Sends nothing when the switch already matches boTestModeAktiv.
                        // UpdateView sets IsToggled from that same value, so syncing the switch
                        // after loading raises Toggled without sending a command.
                        if (testModeSwitch.IsToggled != element.boTestModeAktiv)
                        {
                            if (testModeSwitch.IsToggled)
                            {
                                // Set before the await, so the flag is already true while
                                // TestMeldung is being sent.
                                element.boInTestModeGeschaltetErwarteBestaetigung = true;
                                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                // Hex fields are uppercase and zero-padded: bmz 26 gives
                                // "0000001A" and gruppe 5 gives "0005". melder is always
                                // "00000000" here because of the zone check.
                                dictionary.Add("bmz", string.Format("{0}", element.bmz.ToString("X08")));
                                dictionary.Add("gruppe", string.Format("{0}", element.gruppe.ToString("X04")));
                                dictionary.Add("melder", string.Format("{0}", element.melder.ToString("X08")));
                                dictionary.Add("parameter", "0x00");
                                // The command is awaited, but its result is not inspected and
                                // boTestModeAktiv is not changed here.
                                await project.Api.ExecuteCommand("TestMeldung", "TestMeldung", dictionary);
                            }
                            else
                            {
                                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                dictionary.Add("bmz", string.Format("{0}", element.bmz.ToString("X08")));
                                dictionary.Add("gruppe", string.Format("{0}", element.gruppe.ToString("X04")));
                                dictionary.Add("melder", string.Format("{0}", element.melder.ToString("X08")));
                                dictionary.Add("parameter", "0x00");
                                await project.Api.ExecuteCommand("StopMeldung", "StopMeldung", dictionary);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text "" with Flags {0,0,0} gives false, and text "" with {2} gives true. A null text
        /// counts as content, since null != "" is true.
        /// </summary>
        private bool HasContent(Note b)
        {
            List<int> list = new List<int>(b.Flags);
            bool result;
            if (!(b.text != "") && !list.Contains(1))
            {
                result = list.Contains(2);
            }
            else
            {
                result = true;
            }
            return result;
        }

        private void UpdateViewOnMainThread()
        {
            try
            {
                // BeginInvokeOnMainThread only queues UpdateView and returns. The catch therefore
                // covers the scheduling call, not errors inside UpdateView, and the rethrow lands
                // in LoadNote's catch.
                Device.BeginInvokeOnMainThread(new Action(this.UpdateView));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds Flags from the switches alone and drops any other values: both on gives {1, 2},
        /// only the second gives {2}, and neither gives an empty array. note must not be null.
        /// </summary>
        private void ApplyInputToNote()
        {
            note.text = noteEditor.Text;
            List<int> list = new List<int>();
            if (firstFlagSwitch.IsToggled)
            {
                list.Add(1);
            }
            if (secondFlagSwitch.IsToggled)
            {
                list.Add(2);
            }
            note.Flags = list.ToArray();
        }

        /// <summary>
        /// Acts only on a loaded note with content. Otherwise nothing is asked and the page stays
        /// open.
        /// </summary>
        private async void OnDelete(object sender, EventArgs e)
        {
            if (note != null)
            {
                if (HasContent(note))
                {
                    // DisplayAlert returns true when the accept button, the third argument, is
                    // chosen.
                    bool boOk = await DisplayAlert(Txt.Get((Text)61), Txt.Get((Text)217), Txt.Get((Text)215), Txt.Get((Text)216));
                    if (boOk)
                    {
                        note.text = "";
                        // Three zeros contain neither 1 nor 2, so HasContent reports the cleared
                        // note as empty.
                        note.Flags = new int[3];
                        // Not awaited, so the editor closes without waiting for the write.
                        project.Api.SetNoteAsync(note.bmz, (uint)note.gruppe, note.melder, note.text, note.Flags, note.id);
                        launcher.CloseNotificationEdit();
                    }
                }
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // Closes without writing; edits in the controls are discarded.
            launcher.CloseNotificationEdit();
        }

        private void OnSave(object sender, EventArgs e)
        {
            // Nothing to save until the note has been loaded.
            if (note == null)
            {
                return;
            }
            // Copies the controls into note first, so the write sends the edited text and flags
            // with the note's own id.
            ApplyInputToNote();
            project.Api.SetNoteAsync(note.bmz, (uint)note.gruppe, note.melder, note.text, note.Flags, note.id);
            launcher.CloseNotificationEdit();
        }

        private void UpdateView()
        {
            // Runs through the main-thread dispatch and reads note, which LoadNote assigns just
            // before scheduling this.
            List<int> list = new List<int>(note.Flags);
            firstFlagSwitch.IsToggled = list.Contains(1);
            secondFlagSwitch.IsToggled = list.Contains(2);
            noteEditor.Text = note.text;
            // The title uses the loaded note's bmz, gruppe and melder, not the constructor
            // arguments.
            frame.Title = "Meldung: " + Eventutils.GetObjectName(note.bmz, note.gruppe, note.melder, "");
            // Uses the same conditions as OnTestModeToggled, so the Toggled event raised here
            // finds the switch matching boTestModeAktiv.
            if (Common.revisionElement != null)
            {
                if (Common.revisionElement.melder == 0)
                {
                    if (project.Api._boIsWartungsBox)
                    {
                        if (testModeSwitch != null)
                        {
                            testModeSwitch.IsToggled = Common.revisionElement.boTestModeAktiv;
                        }
                    }
                }
            }
            frame.ShowCoverView(true, "black");
        }
    }
}
