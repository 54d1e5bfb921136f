/*
 * Tests the licence class three ways: through the main window's load check, by calling it
 * directly, and through its nag form. xUnit builds a new instance of this class for each test. The
 * constructor points XDG_CONFIG_HOME at a fresh temporary folder, so the files the licence code
 * writes show up there. Dispose closes any forms still open and deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LicenseProtection;
using Xunit;

// every test points ApplicationData at a folder of its own, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LicenseTests : IDisposable
{
    /// <summary>
    /// The folder is created when the field is initialised, before the constructor runs. The "N"
    /// GUID format gives 32 hex digits with no hyphens, so each test gets a distinct folder name.
    /// </summary>
    readonly string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    public LicenseTests()
    {
        // This must happen before any licence object is created, so that folder lookups which read
        // XDG_CONFIG_HOME land in this test's folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
    }

    public void Dispose()
    {
        // ToArray takes a copy first, because closing a form removes it from OpenForms and would
        // change the collection while it is being enumerated.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
        {
            form.Close();
        }
        Directory.Delete(config, true);
    }

    static LicenseApp NewApp()
    {
        // The key argument has the same 64-hex-digit SHA-256 shape as the one the main window
        // passes.
        return new LicenseApp("Contoso Labs", "bookcatalog", LicenseApp.getSha256("no such key"), "http://localhost/");
    }

    static string FileOf(LicenseApp app, string field)
    {
        // Reads a private instance field holding a file path. If the field name is wrong, GetField
        // returns null and the GetValue call throws.
        return (string)typeof(LicenseApp).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app);
    }

    static void WriteDate(string file, string date, string hash)
    {
        // Writes the two-line layout that TrialRules reads back as lines[0], the date, and
        // lines[1], the hash.
        File.WriteAllLines(file, new[] { date, hash });
    }

    [Fact]
    public void FirstStartShowsNagAndBeginsTrial()
    {
        bookcatalog.Form1 form = new bookcatalog.Form1();
        // Show raises Load, which runs StartProgram. With an empty folder this is a first start.
        form.Show();
        Assert.False(form.IsDisposed);
        Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is nag);
        Assert.Equal(2, Directory.GetFiles(config, "*", SearchOption.AllDirectories).Length);
    }

    [Fact]
    public void ExpiredTrialClosesMainWindow()
    {
        new bookcatalog.Form1().Show();
        // Yesterday's date is written with its chained hash into every file, so the second
        // window's Load sees an ended trial and closes, which disposes the form.
        string past = DateTime.Now.AddDays(-1).ToString();
        foreach (string file in Directory.GetFiles(config, "*", SearchOption.AllDirectories))
        {
            WriteDate(file, past, LicenseApp.ComputeChainedHash(past));
        }
        bookcatalog.Form1 form = new bookcatalog.Form1();
        form.Show();
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void TrialRules()
    {
        LicenseApp app = NewApp();
        Assert.True(app.StartProgram());
        Assert.True(app.StartProgram());

        string[] lines = File.ReadAllLines(FileOf(app, "TrialFile"));
        // Moving the date 20 days ahead while keeping the old hash makes StartProgram return
        // false.
        WriteDate(FileOf(app, "TrialFile"), DateTime.Now.AddDays(20).ToString(), lines[1]);
        Assert.False(app.StartProgram());

        // Putting the original lines back makes the check pass again.
        WriteDate(FileOf(app, "TrialFile"), lines[0], lines[1]);
        Assert.True(app.StartProgram());
        File.Delete(FileOf(app, "TrialFile"));
        // A deleted trial file is refused rather than treated as a new first start.
        Assert.False(app.StartProgram());
    }

    [Fact]
    public void WrongKeyAndShortLicenseFileAreNotRegistered()
    {
        LicenseApp app = NewApp();
        app.RegisterProduct("wrong key", "user", "user@example.com", "1", "card");
        Assert.False(File.Exists(FileOf(app, "LicenseFile")));
        Assert.False(app.isRegistered());

        File.WriteAllText(FileOf(app, "LicenseFile"), "");
        Assert.False(app.isRegistered());
        Assert.False(app.isRegisteredNag());
    }

    [Fact]
    public void HashChecks()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", LicenseApp.getMd5Hash("abc"));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", LicenseApp.getSha1Hash("abc"));
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", LicenseApp.getSha256("abc"));
        Assert.Equal("cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7", LicenseApp.getSha384("abc"));
        Assert.Equal("ddaf3535a1a35190bc477a563df0117581a638f759fbc594b6a6778d5aacf60aaee98629acbac8a32fa8128183ff6b7dfbc614e5484cc49b9b38564e866112e0", LicenseApp.getSha512("abc"));
        Assert.Equal("0489a65fe340954dce718d7a66c8aa2cdece980be492bc379c93bf918b134af3", LicenseApp.ComputeChainedHash("abc"));

        Func<string, string, bool>[] verifiers = { LicenseApp.verifyMd5Hash, LicenseApp.verifySha1Hash, LicenseApp.verifySha256Hash, LicenseApp.verifySha384Hash, LicenseApp.verifySha512Hash, LicenseApp.verifybvs };
        Func<string, string>[] hashes = { LicenseApp.getMd5Hash, LicenseApp.getSha1Hash, LicenseApp.getSha256, LicenseApp.getSha384, LicenseApp.getSha512, LicenseApp.ComputeChainedHash };
        // Verifier i is paired with hash i, so both arrays must keep the same order. Each verifier
        // must accept the digest of "abc" and reject the digest of "abd".
        for (int i = 0; i < verifiers.Length; i++)
        {
            Assert.True(verifiers[i]("abc", hashes[i]("abc")));
            Assert.False(verifiers[i]("abc", hashes[i]("abd")));
        }
    }

    [Fact]
    public void NagContinueCloses()
    {
        nag form = new nag();
        form.Show();
        // Single throws unless exactly one top-level button is titled "Continue".
        form.Controls.Cast<Control>().OfType<Button>().Single(b => b.Text == "Continue").PerformClick();
        Assert.True(form.IsDisposed);
    }
}
