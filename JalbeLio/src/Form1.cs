/*
 * Runs a small Windows Forms window that either converts an XML text file named on the command
 * line or, on request, builds a two-page sample document in the temp folder. The constructor scans
 * the arguments. A valid TextFile= argument is handed to ProcessTextFile, and unless Debug=true
 * came first, the exit code is set and a timer closes the form. Otherwise the Start button drives
 * an ElevateDocX object through text, image and save calls, checking AllOk after each one. It then
 * keeps the created file name so the Open button can launch it. Every step is logged to the list
 * box through List1AddString.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics; // to ruun program attached to doc


namespace JalbeLio
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Running counter shown as the prefix of each list box line; it is static, so it keeps
        /// counting across all Form1 instances.
        /// </summary>
        public static int iListBoxItem = 0;
        /// <summary>
        /// Full name read back from the document object after a successful save; it is empty until
        /// then and is checked with File.Exists before being opened.
        /// </summary>
        public string csNameReadFromCWordDocXObject;
        // Tables
        public static int TA_LEFT = 0;
        /// <summary>
        /// Alignment values handed unchanged to ETextOut and EImageOut; this form never interprets
        /// them itself.
        /// </summary>
        public static int TA_RIGHT = 2;
        public static int TA_CENTER = 6;
        // Used for
        // bNewPage
        public static Boolean bNewPage = true;
        /// <summary>
        /// Plain true and false aliases so the new-page argument of the document calls reads by
        /// name.
        /// </summary>
        public static Boolean bNoNewPage = false;
        // border
        public static int BORDER_NONE = 0;
        /// <summary>
        /// Border values passed straight through as the border argument of ETextOut.
        /// </summary>
        public static int BORDER_BOTTOM = 1;

        /// <summary>
        /// Passed as the font argument of ETextOut; the form makes no other use of it.
        /// </summary>
        public static int UseLastFont = 0;

        /// <summary>
        /// Last-page flags for ETextOut; the sample passes bLastPage only on its final text call,
        /// just before SaveAndClose.
        /// </summary>
        public static Boolean bNotLastPage = false;
        public static Boolean bLastPage = true;

        private Button OpenFileButton;
        /// <summary>
        /// Enabled only on the command-line conversion path, where its Tick closes the form.
        /// </summary>
        private System.Windows.Forms.Timer ExitTimer;
        /// <summary>
        /// Set from Path.GetTempPath on each Start click; the document object is created in this
        /// folder.
        /// </summary>
        public string csTempDir;
        private Button StartButton;
        private ListBox listBox1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public Form1()
        {

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            System.Diagnostics.Trace.WriteLine("Form1\r\n" );
            
            // look for arguments from either a drag and drop or 
            // as direct run from the command line 
            string[] cmdLine = System.Environment.GetCommandLineArgs();
            
            // Both flags change inside the loop, so argument order matters: Debug=true must come
            // before TextFile= to keep the window open, because the exit decision is made when the
            // TextFile argument is handled.
            Boolean bDebug = false;
            Boolean bEndAfterInit = false;
            if (cmdLine.Length > 1)
            {
                // The loop also visits the first element, the program path, which is logged but
                // matches neither prefix.
                List1AddString("Got Command Line Arguments");
                foreach (string temp in cmdLine)
                {
                    List1AddString(temp);
                    string textFilePath;
                    if (temp.StartsWith("Debug=true"))
                    {
                        bDebug = true;
                    } else
                    if (temp.StartsWith("TextFile="))
                    {
                        // Process this xml text file
                        textFilePath = temp.Substring(9);
                        // Substring(9) strips the nine-character TextFile= prefix, so
                        // TextFile=C:\in\a.xml gives C:\in\a.xml. The length test keeps the
                        // four-character extension slice in range. The comparison is
                        // case-sensitive, so a name ending in .XML is skipped, and a missing file
                        // is skipped too, both without a log line.
                        if((textFilePath.Length > 4) && ((textFilePath.Substring(textFilePath.Length - 4) == ".xml")) && File.Exists(textFilePath))
                        {
                            List1AddString("xml file exists");
                            // Conversion runs synchronously inside the constructor before the
                            // window is shown, and every matching TextFile argument is processed
                            // in turn.
                            OpenXmlClass.ProcessTextFile.ProcessaTextFile(textFilePath);
                            if (!bDebug)
                            {
                                bEndAfterInit = true;
                            }
                        }
                    }
                }
            }

            // Closing is deferred to the timer's Tick because the message loop is not yet running
            // while the constructor executes.
            if (bEndAfterInit == true)
            {
                // The value is kept in Module1 and copied to Environment.ExitCode, which the
                // process reports when it ends.
                Module1.iRetVal = 0xFFFF;

                Environment.ExitCode = Module1.iRetVal;

                // exit when the timer fires
                ExitTimer.Enabled = true;
            }
            else
            {
                // Expecting user to drag and drop a file on the icon
                OpenFileButton.Enabled = false;

                // wait for drag and drop user input
                csNameReadFromCWordDocXObject = "";
            }
        }

        //****************************************************
        // * FUNCTION: List1AddString
        // * RETURNS:  none
        // * PARAMETERS:
        // * Param 1: string csString
        // * DESCRIPTION:
        // *    Used to write to the list box and show the latest event to help debugging
        // ***************************************************** *
        private void List1AddString(string csString) 
        {
            string csTextLine = null;
            int iListIndex;
            // With the counter at 2, the text Done becomes "2: Done"; setting TopIndex to the new
            // item's index then scrolls it into view.
            csTextLine = iListBoxItem + ": " + csString;
            iListIndex = listBox1.Items.Add(csTextLine);
            listBox1.TopIndex = iListIndex;
            iListBoxItem = iListBoxItem + 1;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the container is released, and only on an explicit dispose; the timer was
            // created with components and goes with it.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = null;
            this.components = new System.ComponentModel.Container();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.StartButton = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.OpenFileButton = new System.Windows.Forms.Button();
            this.ExitTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // StartButton
            // 
            this.StartButton.Location = new System.Drawing.Point(8, 16);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(173, 21);
            this.StartButton.TabIndex = 0;
            this.StartButton.Text = "&Create Sample DocX File";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new System.Drawing.Point(8, 57);
            this.listBox1.MaximumSize = new System.Drawing.Size(1000, 1000);
            this.listBox1.MinimumSize = new System.Drawing.Size(20, 20);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(387, 134);
            this.listBox1.TabIndex = 1;
            // 
            // OpenFileButton
            // 
            this.OpenFileButton.Location = new System.Drawing.Point(269, 16);
            this.OpenFileButton.Name = "OpenFileButton";
            this.OpenFileButton.Size = new System.Drawing.Size(126, 21);
            this.OpenFileButton.TabIndex = 2;
            this.OpenFileButton.Text = "&Open File Created";
            this.OpenFileButton.UseVisualStyleBackColor = true;
            this.OpenFileButton.Click += new System.EventHandler(this.OpenFileButton_Click);
            // 
            // ExitTimer
            // 
            this.ExitTimer.Tick += new System.EventHandler(this.ExitTimerFired);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(398, 198);
            this.Controls.Add(this.OpenFileButton);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.StartButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Elevate Create DocX";
            this.ResumeLayout(false);
        }
        #endregion

        // **************************************************** *
        // * FUNCTION: StartButton_Click
        // * RETURNS:  none
        // * PARAMETERS:
        // *    Standard
        // * DESCRIPTION:
        // *    Render a Doc to prove just this code works
        // ***************************************************** *
        private void StartButton_Click(object sender, System.EventArgs e)
        {
            // Each document call reports success through AllOk and details through Status, so
            // every step is checked before the next one runs, and the first failure ends the
            // sequence after logging Status.
            OpenXmlClass.ElevateDocX oEWord2007Doc = null;
            string csTextLine = null;
            string csFileName = null;
            string csTextLine2 = null;

            string csUserName = System.Environment.UserName;

            csUserName = String.Format("'{0}' is the logged on user", csUserName);
            List1AddString(csUserName);

            csTempDir = Path.GetTempPath();

            // 8.3 format file name (no path and filename plus 3 extension)
            csFileName = "123";
            csTextLine2 = String.Format("Temp dir is '{0}' ( 8.3 format )", csTempDir);
            List1AddString(csTextLine2);

            // build the full file name path ( temp dir + file name)
            csTextLine = String.Format("{0}{1}", csTempDir, csFileName);

            // The name is given without an extension; the final name the object builds may differ
            // and is read back later from WordDocName.
            oEWord2007Doc = new OpenXmlClass.ElevateDocX(csTempDir, csFileName);

            csTextLine2 = oEWord2007Doc.Status;
            csTextLine = String.Format("eworddoc returned {0}", csTextLine2);
            List1AddString(csTextLine);

            // this doc will have two pages
            oEWord2007Doc.ETextOut(0, 0, "0, 0, \"First line first page.\"");
            if (oEWord2007Doc.AllOk == false)
            {
                List1AddString(oEWord2007Doc.Status);
                List1AddString("Failed, done");
            }
            else
            {
                // print text from left to border
                oEWord2007Doc.ETextOut(6, 1, "6, 1, \"Second line first page.\"");
                if (oEWord2007Doc.AllOk == false)
                {
                    List1AddString(oEWord2007Doc.Status);
                    List1AddString("Failed, done");
                }
                else
                {
                    // The quoted string is only the printed text; the trailing arguments are what
                    // take effect, and passing bNewPage here starts the second page.
                    oEWord2007Doc.ETextOut(0, 0, "0, 0, \"First line Second page.\", BORDER_NONE, TA_LEFT,  bNoNewPage, UseLastFont, bNotLastPage",
                        BORDER_NONE, TA_LEFT, bNewPage, UseLastFont, bNotLastPage);
                    if (oEWord2007Doc.AllOk == false)
                    {
                        List1AddString(oEWord2007Doc.Status);
                        List1AddString("Failed, done");
                    }
                    else
                    {
                        // The image goes on the second page with left alignment and no page break;
                        // 127 and 100 are passed straight to EImageOut.
                        oEWord2007Doc.EImageOut(0, 3, TA_LEFT, "C:/Elevate/CreateWordDocxSln/CreateWordDocx/TestImages/g3.emf", bNoNewPage, 127, 100);
                        if (oEWord2007Doc.AllOk == false)
                        {
                            List1AddString(oEWord2007Doc.Status);
                            List1AddString("Failed, done");
                        }
                        else
                        {
                            // Only this call passes bLastPage, and it comes immediately before
                            // SaveAndClose.
                            oEWord2007Doc.ETextOut(7, 0, "7, 0, \"dummy line to flush page\", BORDER_NONE, TA_LEFT, bNoNewPage, UseLastFont, bLastPage",
                                // extensions
                                BORDER_NONE, TA_LEFT, bNoNewPage, UseLastFont, bLastPage);
                            if (oEWord2007Doc.AllOk == false)
                            {
                                List1AddString(oEWord2007Doc.Status);
                                List1AddString("Failed, done");
                            }
                            else
                            {
                                // Saving must follow the last-page call; the created name is read
                                // only after this succeeds.
                                oEWord2007Doc.SaveAndClose();

                                if (oEWord2007Doc.AllOk == false)
                                {
                                    List1AddString(oEWord2007Doc.Status);
                                    List1AddString("Failed, done");
                                }
                                else
                                {
                                    // differnet file name asked for vs read from object
                                    csNameReadFromCWordDocXObject = oEWord2007Doc.WordDocName;
                                    csTextLine = String.Format("asked for File Name \"{0}\", created Doc name = \"{1}\"", csFileName, csNameReadFromCWordDocXObject);
                                    List1AddString(csTextLine);

                                    // Start is disabled after one success, so a session creates
                                    // the sample once, and Open becomes usable only once a saved
                                    // name exists.
                                    OpenFileButton.Enabled = true;
                                    StartButton.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        //****************************************************
        // * FUNCTION: OpenFileButton_Click
        // * RETURNS:  none
        // * PARAMETERS:
        // * Param 1: object sender
        // * Param 2: System.EventArgs e
        // * DESCRIPTION:
        // ***************************************************** *
        private void OpenFileButton_Click(object sender, System.EventArgs e)
        {
            // Open the file
            if(File.Exists(csNameReadFromCWordDocXObject))
            {
                // Process.Start with a document path opens it in the application associated with
                // its extension; a missing file is skipped without a message.
                Process.Start(csNameReadFromCWordDocXObject);
            }

            // The button is disabled and All Done is logged whether or not the file was found.
            OpenFileButton.Enabled = false;

            // and we are all done ok
            List1AddString("All Done");
        }
        //****************************************************
        // * FUNCTION: ExitTimerFired
        // * RETURNS:  none
        // * PARAMETERS:
        // * Param 1: object sender
        // * Param 2: System.EventArgs e
        // * DESCRIPTION:
        // *    close the form when the timer fires
        // ***************************************************** *
        private void ExitTimerFired(object sender, System.EventArgs e)
        {
            // On the command-line path this ends the program at the first tick, with the exit code
            // already set.
            Close();
        }
    }
}
