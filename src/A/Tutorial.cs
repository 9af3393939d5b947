/*
 * Builds a scrollable tutorial page from a fixed list of chapters. The constructor places a bold
 * title and a centred stack of ChapterView grids inside a white StackLayout, which becomes the
 * ScrollView's content. Each ChapterView gets its title through Name and its body through Text.
 * Assigning Text is what lays the chapter out: the body is split into lines and shown four lines
 * per label under the title. The bodies come from the static methods of UrlConstants, several of
 * which splice in the shared tutorial address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace A
{
	/// <summary>
	/// Has no fields of its own; the constructor builds all of its content once.
	/// </summary>
	internal sealed class Tutorial : ContentPage
	{    
        /// <summary>
        /// A single-column grid for one chapter. Row 0 holds the bold title, and each later row
        /// holds up to four lines of body text.
        /// </summary>
        public sealed class ChapterView : Grid
        {
            private string header;
            private string text;
            /// <summary>
            /// Stored and exposed through URL only; the layout never reads it.
            /// </summary>
            private string url;
            /// <summary>
            /// Created in the constructor but only added to the grid by Initialize. A chapter whose
            /// Text is never set shows no title.
            /// </summary>
            private Label ChapterLable;
            public ChapterView()
            {
				VerticalOptions = LayoutOptions.Start;
				HorizontalOptions = LayoutOptions.StartAndExpand;
				Padding = new Thickness(10, 0, 10, 0);
                // One auto-width column, so every label goes into column 0.
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ChapterLable = new Label
                {
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    TextColor=Color.Black,
                    HorizontalOptions=LayoutOptions.StartAndExpand
                };
            }
            public string Name
            {
                get { return header; }
                // Updates the existing title label, so the shown title follows Name whether it is
                // set before or after Text.
                set { header = value; ChapterLable.Text = header; }
            }

            public string Text
            {
                get { return text; }
                // Setting the body rebuilds the rows at once.
                set { text = value; Initialize();}
            }

            public string URL
            {
                get { return url; }
                set { url = value; }
            }   
			
			private void Initialize()
			{			
                RowDefinitions.Clear();
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Children.Add(ChapterLable,0,0);
                string[] AllLines = convert(text);
                // i counts blocks. The loop runs while the block's first line, i*4, is inside the
                // array, which also takes in a final partial block.
                for(int i = 0; i*4<AllLines.Length; i +=1){
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					Label Content = new Label
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						TextColor=Color.FromHex("#515151")
					};
                    Content.Text = convertString(AllLines,i*4);
                    Children.Add(Content,0,1+i);
                }
            }          
            
            /// <summary>
            /// Splits on the line breaks StringReader recognises. A text that starts with a newline
            /// yields an empty first line. An empty text yields no lines, leaving only the title
            /// row.
            /// </summary>
            private string[] convert(string text)
            {
                List<string> lines = new List<string>();
                using (StringReader read = new StringReader(text))
                {                 
                    string s;
                    while ((s = read.ReadLine()) != null)
                       lines.Add(s);
                }
                return lines.ToArray();
            }

            private string convertString(string[] input,int index)
            {
				StringBuilder output = new StringBuilder();
                int length = Math.Min(input.Length, index + 4);
                for (int i = index; i < length; i += 1)
                {
                    if (i < (length-1))
                    {                       
                        output.AppendLine(input[i]);
                    }
                    else { output.Append(input[i]); }
                }
                return output.ToString();
            }            
        }

        /// <summary>
        /// Static source of the chapter bodies. The private url constant is appended to the texts
        /// that point readers to the website.
        /// </summary>
        public sealed class UrlConstants
        {
            private const string url = "https://iras-study.example/iras/iras_tutorial.php";
            public UrlConstants(){}

            /// <summary>
            /// Each body starts with a newline, so its first label begins with a blank line under
            /// the title. Each \n then becomes a separate line for the splitter.
            /// </summary>
            public static string chapter1()
            {
                return "\n"+
                    "New users\n" +
                    "To register on the site please use the ‘Post Iras Test Results’ button where you will be asked to enter your username and email.\n"+
                    "At this time, please ensure that you enter a valid email – this is how the site administrators will contact you regarding research, etc.\n"+
                    "Your username can be anything you wish to identify yourself by.Your email will NOT be shared outside of the Northgate Institute.    "+
                    "Your account will be reviewed and on approval, you will be able to access the IRAS website with your username.\n"+
                    "Existing Users\n"+
                    "If you already have a username, simply put it into the username space provided, and press 'Post IRAS Test Results' and you will be taken to " +
                    url;
            }

            /// <summary>
            /// Fragments joined without \n render as a single line. Only the explicit \n breaks
            /// start new lines.
            /// </summary>
            public static string chapter2()
            {
                return "\n"+
                    "To know more about IRAS (The Investigator Resource Aptitude System) read further.\n" +
                    "The website proves a centralised system that allows researchers to find out information about their investigations.\n" +
                    "After you have completed an investigation you will be provided with the ability to give your opinion on the experience of the test, as well "+
                    "providing with more information about the investigation. You will also be able to see the feedback other researchers have given about different investigations.\n" +
                    "Why should I fill in the survey?\n"+
                    "Through optional questions you are given the opportunity to comment about not only the experience of the investigation, but whether the "+
                    "investigation was relevant, if something was particularly good, or particularly bad and highlight any importance information about the experiment.\n" +
                    "Partaking in this survey will allow current and future researchers to benefit from all the results that your investigation may have produced.\n" +
                    "Most importantly, Iras helps researchers make comparisons between investigations to匨eep themselves well informed, which in today's fast moving"+
                    "digital world is more important than ever to enable fast and accurate review of investigations.\n" +
                    "In addition to the tests, the IRAS site has multiple collection points long questions that provide rich data in the fields of Art, Space, "+
                    "Music, Games and lots more located in the question bank, which can be utilised on the secure website at " +url+"\n"+
                    "It also collects optional diary entries twice per day. This provides information about events that did not directly relate to Iras, but "+
                    "were important factors in behaviour, spanning a fortnight (14 days) after you take the test.";
            }

            /// <summary>
            /// Lines starting with # are plain text; the labels give them no special formatting.
            /// </summary>
            public static string chapter3()
            {
                return "\n"+
                    "You will now be able to see your IRAS test score (IQR), separated into four sections\n"+
                    "\n# Correct - (Your score out of a maximum of 40.)\n" +
                    "# Incorrect - (Score out of 40)\n" +
                    "# Reaction Time - (How fast you responded to the experiment. You can find out what each level means on the site.)\n"+
                    "# Effort - (How much effort you put in to the initial test, out of 40."+
				    ""+
                    "";
                }
            /// <summary>
            /// A newline follows the url, so the next sentence starts on its own line.
            /// </summary>
            public static string chapter4()
            {
                return "\n" +
                "To view your test results online, and more detailed results, you can click on the blue text labelled IRAS and this will open the results page on the IRAS website."+
                "Alternatively, you can navigate to " + url + "\n" +
                "There are some example students already in the database that you can learn from, and the website itself gives you a better explanation for more "+
                "detail than what this webpage can provide.\n";
                    }

			/// <summary>
			/// Used by the diary chapter, which the constructor places before the chapter4 text.
			/// </summary>
			public static string chapter5()
			{
				return "\n" +
				"Diary data allows researchers to compare Iras results with emotions / external factors which correspond to the Early Epsiode Study in Mental"+
				"Health also know as EES-MH.\n"+
				"It is an event may impact scoring and connects these variables to investigations within the testing phase of Iras.\n" +
				"It will offer two timeslots between 09:00 得 17:00 Mon-Fri and 09:00 ?2:00 for Saturday and Sunday.\n";
			}
            /// <summary>
            /// The leading \n before each # line puts a blank line above it.
            /// </summary>
            public static string chapter6()
            {
                return "\n" +
                "This will take you to a more detailed version of the results that you can find at the form page of the IRAS website, and will include any future test results too.\n" +
                "For more information about the EES-MH project, you can visit our blog at research.eesmh.example/blog, and the project page at eesmh.example/project. Alternatively, you can request more information from us via a variety of points:\n"+
					"\n#enquiries@eesmh.example\n"+
					"\n#studyteam on Twitter\n"+
					"\n#updates.eesmh.example/updates.aspx\n" +
					"Please review your details again to ensure that this information is correct. If there are any errors, please contact contact@eesmh.example as soon as possible. Remember to include your username in the email." +
                "Once Again, Thank you for volunteering. Your participation is greatly appreciated.";
            }

            /// <summary>
            /// An empty body, so the Finish chapter shows only its title row.
            /// </summary>
            public static string finish()
            {
                return "";
            }
        }
           
		/// <summary>
		/// The ScrollView becomes Content first and receives the filled StackLayout at the end.
		/// </summary>
		public Tutorial ()
		{
            Label header = new Label
            {
                Text = "\nIRAS TUTORIAL\n",
                FontSize = 25,
                TextColor=Color.Black,
                FontAttributes= FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center

			};

			StackLayout stackLayout = new StackLayout
			{
				BackgroundColor = Color.White,
				Children = {
					header
				}
			};

			var scroll = new ScrollView();
            Content = scroll;

			// Chapters appear in the listed order, so the chapter5 diary text comes before
			// chapter4. Each initializer sets Name and then Text, and Text triggers the layout.
			StackLayout test = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
			    Children =
                {
                     new ChapterView
                     {
                         Name="REGISTRATION",
                         Text =Tutorial.UrlConstants.chapter1()
                     },
					  new ChapterView
					  {
						  Name="WHAT IS IRAS ?",
						  Text =Tutorial.UrlConstants.chapter2()
					  },
					  new ChapterView
					  {
						  Name="HOW WELL DID YOU DO ? - IQR RESULTS ARE HERE !",
						  Text =Tutorial.UrlConstants.chapter3()
					  },
					  new ChapterView
					  {
						  Name="DIARY ENTRIES - GOT IT ?",
						  Text =Tutorial.UrlConstants.chapter5()
					  },
                      new ChapterView
                      {
                          Name="BUT WAIT, THERE'S MORE .... !",
                          Text = Tutorial.UrlConstants.chapter4()
                      },
                      new ChapterView
                      {
                          Name="YOU'RE PROBABLY WONDERING, WHAT'S NEXT? ",
                          Text = Tutorial.UrlConstants.chapter6()
                      },
					 new ChapterView
					 {
						 Name="Finish",
						 Text = Tutorial.UrlConstants.finish()
					 }
                }
			     };
            stackLayout.Children.Add(test);
            scroll.Content = stackLayout;

		}
	}
}
