/*
 * An evaluation notice form and a LicenseApp class together decide whether the program may start.
 * StartProgram first checks the six-line license file that RegisterProduct writes, and shows the
 * notice when the file is missing or fails validation. It then falls back to the trial check. The
 * license, trial and second trial files sit in the user's application-data folder, in a folder and
 * under a base name that are chained hashes of the company and product names. Each trial file
 * holds an end date as text followed by the chained hash of that text, and InTrial needs both
 * files to agree.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using Microsoft.Win32;
using System.Xml.XPath;
using velrelix;


namespace LicenseProtection
{
	/// <summary>
	/// Summary description for nag.
	/// </summary>
	public partial class nag : System.Windows.Forms.Form
	{
		#region Windows Generated Stuff
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components = null;
		public nag()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base form
		/// release its window handle.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Lays out a 384x188 client area that opens centered and TopMost, so it stays above the
		/// main window until closed.
		/// </summary>
		private void InitializeComponent()
		{
this.label1 = new System.Windows.Forms.Label();
this.button1 = new System.Windows.Forms.Button();
this.button2 = new System.Windows.Forms.Button();
this.SuspendLayout();

this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
this.label1.Location = new System.Drawing.Point(8, 0);
this.label1.Name = "label1";
this.label1.Size = new System.Drawing.Size(368, 152);
this.label1.TabIndex = 0;
this.label1.Text = "Thank you for evaluating this software. This program is running in evaluation mode" +
" which means some options are disabled. You can register and start using the ful" +
"l version of this software by going to our website and paying the price listed.";
this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
this.button1.Location = new System.Drawing.Point(88, 160);
this.button1.Name = "button1";
this.button1.Size = new System.Drawing.Size(88, 23);
this.button1.TabIndex = 2;
this.button1.Text = "Website";
this.button1.Click += new System.EventHandler(this.button1_Click);

this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
this.button2.Location = new System.Drawing.Point(192, 160);
this.button2.Name = "button2";
this.button2.Size = new System.Drawing.Size(96, 23);
this.button2.TabIndex = 3;
this.button2.Text = "Continue";
this.button2.Click += new System.EventHandler(this.button2_Click);

this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
this.ClientSize = new System.Drawing.Size(384, 188);
this.Controls.Add(this.button2);
this.Controls.Add(this.button1);
this.Controls.Add(this.label1);
this.Name = "nag";
this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
this.Text = "Evaluation Software";
this.TopMost = true;
this.ResumeLayout(false);

}

		#endregion

		/// <summary>
		/// Starts a separate process for the website address and leaves this notice open.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.contoso.com/");
		}

		/// <summary>
		/// Closes only this form; isRegisteredNag has already returned false by then, because it
		/// shows the form without waiting.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


	} // Form

	public partial class LicenseApp
	{
	private string HashedCode;
	private string RCode;
	/// <summary>
	/// Written as the registry "Build" value by the two setup methods.
	/// </summary>
	private string PublicKey;
	private string HashedProgramName;
	private string HashedCompanyName;
	private string CompanyName;
	private string ProductName;
	private string HashedKey;
	private string HashedSystemID;
	private string HashedProcessors;
	private string HashedProcessorType;
	private string HashedProcessorMask;
	private string HashedComputerName;
	private string LicenseFile;
	private string TrialFile;
	private string TrialFile2;
    private string CompanyUrl;

        /// <summary>
        /// Every later file operation depends on the three paths built here, which share one base
        /// name and differ only by extension.
        /// </summary>
        public LicenseApp(string CompanyName, string ProductName, string RCode, string CompanyUrl)
        {
            this.CompanyName = CompanyName;
            this.ProductName = ProductName;
            this.RCode = RCode;
            this.CompanyUrl = CompanyUrl;

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ComputeChainedHash(CompanyName));
            // Creates the folder if it is missing, so the later FileMode.Create writes don't fail
            // on a missing directory; it does nothing when the folder exists.
            Directory.CreateDirectory(folder);
            string name = Path.Combine(folder, ComputeChainedHash(ProductName));
            LicenseFile = name + ".lic";
            TrialFile = name + ".trial";
            TrialFile2 = name + ".trial2";
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and returns lowercase hex, two characters per byte, so MD5 gives
        /// 32 characters and SHA-256 gives 64. The using block disposes the algorithm passed in, so
        /// each instance serves one call only.
        /// </summary>
        private static string getHash(HashAlgorithm algorithm, string input)
        {
            using (algorithm)
            {
                byte[] data = algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (byte b in data)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Each wrapper creates a fresh algorithm per call because getHash disposes the one it is
        /// given.
        /// </summary>
        public static string getMd5Hash(string input) { return getHash(MD5.Create(), input); }
        public static string getSha1Hash(string input) { return getHash(SHA1.Create(), input); }
        public static string getSha256(string input) { return getHash(SHA256.Create(), input); }
        public static string getSha384(string input) { return getHash(SHA384.Create(), input); }
        public static string getSha512(string input) { return getHash(SHA512.Create(), input); }

	/// <summary>
	/// string.Compare here is case-sensitive, and getHash always produces lowercase, so a stored
	/// hash in uppercase never matches. The other verify methods behave the same way.
	/// </summary>
	public static bool verifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = getMd5Hash(input);

            // Compare the hashes.
            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

	    public static bool verifySha1Hash(string input, string hash)
	    {
            // Hash the input.
            string hashOfInput = getSha1Hash(input);

            // Compare the hashes.
            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }

	    }

        /// <summary>
        /// Runs innermost first: MD5, SHA-512, SHA-256, SHA-384, SHA-1, MD5, SHA-512, SHA-256. Each
        /// step hashes the hex text of the step before it. The last step is SHA-256, so the result
        /// is always 64 lowercase hex characters, which gives fixed-length, repeatable folder and
        /// file names.
        /// </summary>
        public static string ComputeChainedHash(string input)
        {
            string output = LicenseApp.getSha256(LicenseApp.getSha512(LicenseApp.getMd5Hash(LicenseApp.getSha1Hash(LicenseApp.getSha384(LicenseApp.getSha256(LicenseApp.getSha512(LicenseApp.getMd5Hash(input))))))));
            return output;
        }

        /// <summary>
        /// True only when the chained hash of input equals hash exactly. Every key and trial-date
        /// check in this class goes through it.
        /// </summary>
        public static bool verifybvs(string input, string hash)
        {
            string hashOfInput = ComputeChainedHash(input);

            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

	    public static bool verifySha256Hash(string input, string hash)
	    {
            // Hash the input.
            string hashOfInput = getSha256(input);

            // Compare the hashes.
            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }

	    }
	    public static bool verifySha384Hash(string input, string hash)
	    {
            // Hash the input.
            string hashOfInput = getSha384(input);

            // Compare the hashes.
            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }

	    }
	    public static bool verifySha512Hash(string input, string hash)
	    {
            // Hash the input.
            string hashOfInput = getSha512(input);

            // Compare the hashes.
            if (0 == string.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }

	    }

		
		/// <summary>
		/// On first run both trial files are created and the trial starts. After that, the stored
		/// end date must be later than now and no more than 30 days ahead, its hash must verify,
		/// and the second trial file must hold the same date text.
		/// </summary>
		public bool InTrial()
		{
            DateTime now1 = System.DateTime.Now;
            DateTime now2 = now1;
            if ((!(File.Exists(TrialFile))))
            {
                // Returns false only when it has just created TrialFile2. The first trial file is
                // therefore written only when both files were absent; if TrialFile2 already
                // exists, control falls through and returns false.
                if (!registrysetupforproduct())
                {
                    DateTime dt = now2.AddDays(30);
                    DateTime tm2 = dt;
                    // The date is stored as DateTime.ToString text in the current culture, and the
                    // hash covers that exact text.
                    string chash = LicenseApp.ComputeChainedHash(tm2.ToString());

			        StreamWriter sw = new StreamWriter(new FileStream(TrialFile,FileMode.Create,FileAccess.Write));

			        sw.WriteLine(tm2.ToString());
			        sw.WriteLine(chash);
			        sw.Close();
			        return true;
                }
			    
			}

			if (File.Exists(TrialFile) == true)
			{
				StreamReader sr = new StreamReader(new FileStream(TrialFile, FileMode.Open, FileAccess.Read));
				String s1 = sr.ReadLine();
				string et1 = sr.ReadLine();

				sr.Close();

		        // Throws if the first line is missing or isn't a date that the current culture can
		        // parse.
		        DateTime tm = DateTime.Parse(s1);
				DateTime tm1 = tm;
				DateTime dt1 = now2.AddDays(30);
				DateTime dt2 = dt1;
                // For example, an end date of now+10 days passes both date tests. A date edited to
                // now+40 fails dt2 >= tm1, and a past date fails tm1 > now2.
                if ((tm1 > now2) && (verifybvs(s1, et1)) && (checkreg(s1, et1)) && (dt2 >= tm1))
				{
					return true;
				}

				return false;
			}

			return false;
		}

	    /// <summary>
	    /// Returns true only when TrialFile2 exists, its second line is the chained hash of its
	    /// first line, and that first line equals et1 character for character.
	    /// </summary>
	    public bool checkreg(string et1, string ethash)
	    {
		    if (File.Exists(TrialFile2) == true)
		    {
			    StreamReader sr = new StreamReader(new FileStream(TrialFile2, FileMode.Open, FileAccess.Read));
			    String s1 = sr.ReadLine();
			    string et2 = sr.ReadLine();
                sr.Close();
			    if (verifybvs(s1,et2) == true)
			    {
				    if (s1.Equals(et1) == true)
				    {
					    return true;
				    }
				    else
				    {
					    return false;
				    }
			    }
			    else
			    {
                return false;
            }
		    }

		    return false;
	    }

        /// <summary>
        /// When the chained hash of the key doesn't equal RCode, it writes nothing and signals
        /// nothing. The line order matters because isRegistered reads the lines back by position.
        /// </summary>
        public void RegisterProduct(string EnteredKey, string User, string Email, string OrderId, string Processor)
        {
			if ((verifybvs(EnteredKey, RCode)) == true)
			{
				string CheckKey = ProduceKey(EnteredKey, User, Email, OrderId);

				StreamWriter sw = new StreamWriter(new FileStream(LicenseFile,FileMode.Create,FileAccess.Write));

				sw.WriteLine(EnteredKey);
				sw.WriteLine(User);
				sw.WriteLine(Email);
				sw.WriteLine(OrderId);
                sw.WriteLine(Processor);
				// The check value covers key, user, email and order id; Processor is stored but
				// not part of the hash.
				sw.WriteLine(CheckKey);
				sw.Close();
			}
        }

        /// <summary>
        /// ReadLine returns null past the end of the file, so a license file with fewer than five
        /// lines fails here.
        /// </summary>
        private bool recheck(string EnteredKey, string User, string Email, string OrderId, string Processor)
        {
            return !(string.IsNullOrEmpty(EnteredKey) || string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Email)
                || string.IsNullOrEmpty(OrderId) || string.IsNullOrEmpty(Processor));
        }

        /// <summary>
        /// Concatenates the four strings in this order with no separator before hashing.
        /// </summary>
        private string ProduceKey(string EnteredKey, string User, string Email, string OrderId)
        {
            return ComputeChainedHash(EnteredKey + User + Email + OrderId);
        }

		/// <summary>
		/// Applies the same checks as isRegisteredNag but never shows the notice.
		/// </summary>
		public bool isRegistered()
		{
			if (File.Exists(LicenseFile) == true)
			{
				StreamReader sr = new StreamReader(new FileStream(LicenseFile, FileMode.Open, FileAccess.Read));

				String s1 = sr.ReadLine();
				String s2 = sr.ReadLine();
				String s3 = sr.ReadLine();
				String s4 = sr.ReadLine();
                String s5 = sr.ReadLine();
				String s6 = sr.ReadLine();
				sr.Close();

				if (recheck(s1,s2,s3,s4,s5) == true)
				{
					string CheckKey = ProduceKey(s1,s2,s3,s4);

					if (((verifybvs(s1, RCode)) == true) && (CheckKey.Equals(s6) == true))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Checks the license before the trial. Because of that order, an unlicensed user in a
		/// valid trial still sees the notice on every start.
		/// </summary>
		public bool StartProgram()
		{
            if (isRegisteredNag())
            {
                return true;
            }
            if (InTrial())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Each failing branch creates and shows a new notice without waiting for it, then returns
		/// false at once.
		/// </summary>
		public bool isRegisteredNag()
		{
            if (File.Exists(LicenseFile) == true)
			{
				StreamReader sr = new StreamReader(new FileStream(LicenseFile, FileMode.Open, FileAccess.Read));

				String s1 = sr.ReadLine();
				String s2 = sr.ReadLine();
				String s3 = sr.ReadLine();
				String s4 = sr.ReadLine();
                String s5 = sr.ReadLine();
				String s6 = sr.ReadLine();
				sr.Close();

				if (recheck(s1,s2,s3,s4,s5) == true)
				{
					string CheckKey = ProduceKey(s1,s2,s3,s4);

                    if (((verifybvs(s1, RCode)) == true) && (CheckKey.Equals(s6) == true))
					{
                                    return true;
					}
					else
					{
						nag f = new nag();
						f.Show();
						return false;
					}
				}
				else
				{
					nag f = new nag();
					f.Show();
					return false;
				}
			}
			else
			{
				nag f = new nag();
				f.Show();
				return false;
			}

		}

        /// <summary>
        /// Shows the crackuser window without blocking the caller.
        /// </summary>
        private void crackmessage()
        {
            crackuser f = new crackuser();
            f.Show();
        }

		/// <summary>
		/// Creates the company key directly under HKEY_CURRENT_USER and the product key beneath it,
		/// both named by chained hashes. The product key gets placeholder values plus an
		/// End/EndHash pair in the same format as the trial files.
		/// </summary>
		private void setupcompanyregistry()
		{
		//create company and product registry entries with default values

			RegistryKey rk2 = Registry.CurrentUser.OpenSubKey("Software", true);

			RegistryKey rk0 = Registry.CurrentUser.CreateSubKey(ComputeChainedHash(CompanyName));

			RegistryKey rk1 = rk0.CreateSubKey(ComputeChainedHash(ProductName));
			rk1.SetValue("Key", "TrialKey");
			rk1.SetValue("UserName", "Tester");
			rk1.SetValue("Runs", "0");
            rk1.SetValue("Email", "unregistered@unregistered.com");
			rk1.SetValue("Marking", "Alias");
            rk1.SetValue("Processor", "None");
            rk1.SetValue("OrderID", "0000");
			rk1.SetValue("RegKey", "Not");

            DateTime dt = System.DateTime.Now;
            DateTime dt1 = dt.AddDays(30);

            DateTime tm = dt1;
            // End is now+30 days as culture-dependent text, and EndHash is the chained hash of
            // that same string.
            rk1.SetValue("End", tm.ToString());

            string chash = LicenseApp.ComputeChainedHash(tm.ToString());
            rk1.SetValue("EndHash", chash);
			rk1.SetValue("Build", PublicKey);

            rk2.Close();
			rk1.Close();
			rk0.Close();
		}



		/// <summary>
		/// Opens the company key rather than creating it. OpenSubKey returns null when the key is
		/// absent, so rk0.CreateSubKey then throws; setupcompanyregistry has to run first.
		/// </summary>
		private void setupproduct()
		{
		//create product registry entries with default values

			RegistryKey rk2 = Registry.CurrentUser.OpenSubKey("Software", true);

			RegistryKey rk0 = Registry.CurrentUser.OpenSubKey(ComputeChainedHash(CompanyName),true);

			RegistryKey rk1 = rk0.CreateSubKey(ComputeChainedHash(ProductName));
			rk1.SetValue("Key", "TrialKey");
			rk1.SetValue("UserName", "Tester");
			rk1.SetValue("Runs", "0");
            rk1.SetValue("Email", "unregistered@unregistered.com");
			rk1.SetValue("Marking", "Alias");
            rk1.SetValue("Processor", "None");
            rk1.SetValue("OrderID", "0000");
			rk1.SetValue("RegKey", "Not");
        
            DateTime dt = System.DateTime.Now;
            DateTime dt1 = dt.AddDays(30);
            DateTime tm = dt1;
			rk1.SetValue("End", tm.ToString());

            string chash = LicenseApp.ComputeChainedHash(tm.ToString());
            rk1.SetValue("EndHash", chash);
			rk1.SetValue("Build", PublicKey);

            rk2.Close();
			rk1.Close();
			rk0.Close();
		}

        /// <summary>
        /// Works only with TrialFile2. It returns false after creating the file, which marks a
        /// first run, and true when the file already exists.
        /// </summary>
        private bool registrysetupforproduct()
        {
            if (!(File.Exists(TrialFile2)))
            {
                string chash;
                DateTime now1 = System.DateTime.Now;
                DateTime now2 = now1;
                DateTime dt = now2.AddDays(30);
                DateTime tm2 = dt;
                chash = LicenseApp.ComputeChainedHash(tm2.ToString());

                StreamWriter sw = new StreamWriter(new FileStream(TrialFile2,FileMode.Create,FileAccess.Write));

                sw.WriteLine(tm2.ToString());
                sw.WriteLine(chash);
                sw.Close();

                return false;
            }

            return true;

        }

        /// <summary>
        /// The request goes to CompanyUrl followed by "order?id=" and the escaped id, so CompanyUrl
        /// must end with a separator. Trim strips the carriage return left by CRLF replies.
        /// </summary>
        private bool goonline(string OrderId, ref string Email, ref string Processor)
        {
            // the order server answers with the order's email and payment processor, one a line
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    string[] answer = client.DownloadString(CompanyUrl + "order?id=" + Uri.EscapeDataString(OrderId)).Split('\n');
                    Email = answer[0].Trim();
                    Processor = answer[1].Trim();
                    return true;
                }
            }
            catch (Exception)
            {
                // Any failure returns false, including a reply with fewer than two lines; in that
                // case Email may already hold the first line.
                return false;
            }
        }

        /// <summary>
        /// Works like RegisterProduct, except that the server's email and processor replace the
        /// ones passed in. The &amp;&amp; short-circuits, so the server is contacted only after the
        /// key matches.
        /// </summary>
        private void RegisterProductActivate(string EnteredKey, string User, string Email, string OrderId, string Processor)
        {
            if ((verifybvs(EnteredKey, RCode) == true) && (goonline(OrderId, ref Email, ref Processor) == true))
            {
                string CheckKey = ProduceKey(EnteredKey, User, Email, OrderId);

                StreamWriter sw = new StreamWriter(new FileStream(LicenseFile,FileMode.Create,FileAccess.Write));

                sw.WriteLine(EnteredKey);
                sw.WriteLine(User);
                sw.WriteLine(Email);
                sw.WriteLine(OrderId);
                sw.WriteLine(Processor);
           
                sw.WriteLine(CheckKey);
                sw.Close();

            }
    
       }


	}
}
