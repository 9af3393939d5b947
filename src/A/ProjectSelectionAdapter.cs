/*
 * Lists project account settings with a checkbox each, marks which accounts match ones already in
 * local storage, and lets the user tick rows. The constructor builds checkedStates and
 * availability with one entry per setting, then compares every stored account from
 * LocalStorage.LoadUserSettings() with every listed one and marks the matches. GetView fills a row
 * with the URL, project name, user name, masked password and a status line coloured by
 * availability. A click handler attached at inflation updates the row's checked state, and
 * CheckedSettings reads back the settings whose state is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;

using IrasBasic;
using IrasBasic.Utility;
using ZenteRen;

namespace A
{
    internal sealed class ProjectSelectionAdapter : BaseAdapter<IrasBasic.IrasProjectUserSettings>
    {
        /// <summary>
        /// Kept by reference, not copied. checkedStates and availability are index-aligned with it
        /// and sized once in the constructor, so it must keep its length afterwards.
        /// </summary>
        private List<IrasBasic.IrasProjectUserSettings> settingsList;
        private Activity activity;
        //доступность элементов списка
        private List<bool> availability;
        /// <summary>
        /// With allowAll set, any row responds to clicks and matched rows keep their seeded checked
        /// state. Without it, only rows whose availability is false respond, and matched rows get
        /// the checked value from II.C(17434).
        /// </summary>
        private bool allowAll;
        //состояния чекбоксов элементов списка
        private List<bool> checkedStates;
        
        internal ProjectSelectionAdapter(object context, List<IrasBasic.IrasProjectUserSettings> settingsList, bool allowAll)
        {
            if (context != null)
            {
                if (context is Activity)
                {
                    this.activity = (context as Activity);
                    
                    this.settingsList = settingsList;
                    
                    this.checkedStates = new List<bool>();

                    this.availability = new List<bool>();
                    
                    this.allowAll = allowAll;
                    
                    // Seeds both lists with one entry per setting from II.C(17414) and
                    // II.C(17418), so index i in each list refers to settingsList[i].
                    int i = II.C(17410);
                    
                    while (i < this.settingsList.Count)
                    {
                        this.checkedStates.Add(II.C(17414) != 0);
                        
                        this.availability.Add(II.C(17418) != 0);

                        i += II.C(17422);
                    }
                    
                    // An account counts as a match only when ServerUrl, UserName and Password all
                    // agree with an entry from LocalStorage.LoadUserSettings(); duplicate entries mark the same index
                    // again.
                    using (List<IrasBasic.IrasProjectUserSettings>.Enumerator enumerator = LocalStorage.LoadUserSettings().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            IrasBasic.IrasProjectUserSettings userSettings = enumerator.Current;
                            
                            int index = II.C(17426);

                            while (index < this.settingsList.Count)
                            {
                                //если URL, имя пользователя и пароль совпадают
                                if (userSettings.ServerUrl == this.settingsList[index].ServerUrl
                                    && (userSettings.UserName == this.settingsList[index].UserName
                                        && userSettings.Password == this.settingsList[index].Password))
                                {
                                    // Only matched indices change; unmatched rows keep their
                                    // seeded values.
                                    this.availability[index] = (II.C(17430) != 0);
                                    
                                    if (!allowAll)
                                    {
                                        this.checkedStates[index] = (II.C(17434) != 0);
                                    }
                                }
                                
                                index += II.C(17438);
                            }
                        }
                    }
                }
            }
        }


        public override IrasProjectUserSettings this[int position]
        {
            get
            {
                return this.settingsList[position];
            }
        }
        /// <summary>
        /// Exposes the live checked list, so changes made by the caller show up in CheckedSettings and in
        /// GetView.
        /// </summary>
        public List<bool> CheckedStates
        {
            get
            {
                return this.checkedStates;
            }
        }
        /// <summary>
        /// Builds a new list on each read, in settingsList order, from the indices whose
        /// checkedStates entry is true; for example, states true, false, true give settings 0 and
        /// 2.
        /// </summary>
        public List<IrasProjectUserSettings> CheckedSettings
        {
            get
            {
                List<IrasProjectUserSettings> list = new List<IrasProjectUserSettings>();
                
                int i = II.C(17310);

                while (i < this.settingsList.Count)
                {
                    if (this.checkedStates[i])
                    {
                        list.Add(this.settingsList[i]);
                    }
                    i += II.C(17314);
                }

                return list;
            }
        }


        public override long GetItemId(int position)
        {
            return position;
        }


        public override int Count
        {
            get
            {
                return this.settingsList.Count;
            }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            //конвертируемое view
            View view = convertView;

            CheckBox checkBoxisItemSelected = null;

            if (position >= this.settingsList.Count)
            {
                return null;
            }

            if (view == null)
            {
                {
                    try
                    {
                        // The click handler is attached only here, once per inflated view, so a
                        // recycled view keeps one handler instead of gaining another on each bind.
                        view = activity.LayoutInflater.Inflate(II.C(17318), null);
                        
                        (view.FindViewById<LinearLayout>(II.C(17322))).Click += delegate
                        {//срабатывает при нажатии на элемент списка
                            // The row the view shows now (its tag), not the one it was inflated
                            // for: list views reuse row views.
                            int row = (int)view.Tag;
                            // Rows whose availability is true ignore clicks unless allowAll is
                            // set.
                            if (allowAll || !availability[row])
                            {
                                checkBoxisItemSelected = view.FindViewById<CheckBox>(II.C(26476));
                                
                                // The new state is whether the current state, as 0 or 1, equals
                                // II.C(26480). The checkbox is then set to match directly, without
                                // rebinding the row.
                                checkedStates[row] = (checkedStates[row] ? 1 : 0) == II.C(26480);
                                
                                checkBoxisItemSelected.Checked = checkedStates[row];
                            }
                        };
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message ?? "");
                    }
                }
            }
            
            if (view != null)
            {
                if (position < this.settingsList.Count)
                {
                    IrasProjectUserSettings irasProjectUserSettings = this[position];
                    // Set on every bind, recycled or new, because the click handler reads the
                    // position from the tag.
                    view.Tag = position;
                    
                    checkBoxisItemSelected = view.FindViewById<CheckBox>(II.C(17326));
                    
                    //устанавливаем выбран/не выбран
                    checkBoxisItemSelected.Checked = this.checkedStates[position];

                    TextView serverUrlView = view.FindViewById<TextView>(II.C(17330));
                    
                    serverUrlView.SetTextSizeDirect(II.E(17334));
                    
                    serverUrlView.Text = irasProjectUserSettings.ServerUrl;
                    
                    TextView projectNameView = view.FindViewById<TextView>(II.C(17338));
                    
                    projectNameView.SetTextSizeDirect(II.E(17342));
                    
                    projectNameView.Text = irasProjectUserSettings.ProjectName;

                    TextView userNameView = view.FindViewById<TextView>(II.C(17346));
                    
                    userNameView.SetTextSizeDirect(II.E(17350));
                    
                    userNameView.Text = irasProjectUserSettings.UserName;//имя пользователя
                    
                    TextView passwordView = view.FindViewById<TextView>(II.C(17354));
                    
                    passwordView.SetTextSizeDirect(II.E(17358));
                    
                    passwordView.Text = this.MaskPassword(irasProjectUserSettings.Password);//пароль
                    
                    TextView statusView = view.FindViewById<TextView>(II.C(17362));
                    
                    statusView.SetTextSizeDirect(II.E(17366));

                    // Text and colour both follow availability: Text.Доступен with one RGB colour
                    // when it is true, Text.Занят with the other when it is false.
                    statusView.Text = availability[position] ? Txt.Get(Text.Доступен) : Txt.Get(Text.Занят);
                    
                    statusView.SetTextColor(availability[position] ? new Android.Graphics.Color(II.C(17390), II.C(17394), II.C(17398)) : new Android.Graphics.Color(II.C(17378), II.C(17382), II.C(17386)));
                }
            }

            return view;//конвертированный view
        }
        /// <summary>
        /// The result depends only on the password's length, never its characters: HI.C(42312) is
        /// appended while an index that advances by II.C(17406) stays below the length. A null
        /// password throws on Length.
        /// </summary>
        private string MaskPassword(string password)
        {
            string text = "";

            int i = II.C(17402);

            while (i < password.Length)
            {
                text += HI.C(42312);
                i += II.C(17406);
            }
            
            return text;
        }
    }
}
