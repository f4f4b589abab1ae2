using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using client.ui;
using Leaf.Controls;
using NorvaLor;
using ObdaRa.Utils;
using RallaLix;
using RallaLix.Model.utils;
using RallaLix.UI.Helpers;
using Xunit;

/// <summary>
/// Create account, forgot account and the update check at start, against the backend stand-in of
/// the RallaLix fixture. The account windows are WPF and draw nothing here, so their helpers are
/// driven through the dialogs' own fields and buttons.
/// </summary>
[Collection("RallaLix")]
public class AccountTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    // The helper's ShowDialog(Window owner) without a compile-time WPF reference; the stand-in
    // loads the window and returns at once.
    static void Open(object helper)
    {
        helper.GetType().GetMethod("ShowDialog").Invoke(helper, new object[] { null });
    }

    static object Field(object target, string name)
    {
        return target.GetType().GetField(name, Private).GetValue(target);
    }

    // Types into the dialog's inputs (name, value pairs) and presses its Next button, as the user.
    static void EnterAndNext(object dialog, params string[] inputs)
    {
        for (int i = 0; i < inputs.Length; i += 2)
        {
            object input = Field(dialog, inputs[i]);
            input.GetType().GetProperty(input.GetType().Name == "PasswordBox" ? "Password" : "Text").SetValue(input, inputs[i + 1]);
        }
        dialog.GetType().GetMethod("ButtonClicked", Private).Invoke(dialog, new[] { Field(dialog, "btnOK"), null });
    }

    // ---- create account ----

    static CreateAccHelper Register(string user, string password)
    {
        var helper = new CreateAccHelper();
        Open(helper);
        EnterAndNext(Field(helper, "dialog"), "nameTxt", user, "fNameTxt", "Dave", "lNameTxt", "Brown",
            "emailTxt", user + "@example.org", "pswdTxt", password, "rePswdTxt", password);
        RallaLixTests.WaitFor(() => helper.RegistrationState != RegState.None);
        return helper;
    }

    [Fact]
    public void ANewAccountIsRegisteredAndSavedInTheProgramsDatabase()
    {
        string user = "dave" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Assert.Equal(RegState.Complete, Register(user, "secretD1").RegistrationState);

        // The backend knows the user with the password, and RegistrationComplete saves it.
        using (var service = RallaLix.LeafService.CalmeTroervice.InitializeService(user, "secretD1"))
        {
            service.Url = "http://127.0.0.1:8471/peernetwork/services/CalmeTroWebServiceV2";
            Assert.Equal("Dave", service.getContact(user).fname);
        }
        RallaLixTests.WaitFor(() => "secretD1".Equals(DBConnection.Instance.GetUsers()[user]));
    }

    [Fact]
    public void ATakenNameIsAServerError()
    {
        Assert.Equal(RegState.ServerError, Register("alice", "otherPw1").RegistrationState);
        Assert.NotEqual("otherPw1", DBConnection.Instance.GetUsers()["alice"]);
    }

    [Fact]
    public void NoBackendIsAConnectError()
    {
        RallaLixApp.StopBackend();
        try
        {
            CreateAccHelper helper = Register("erin", "secretE1");
            Assert.Equal(RegState.ConnectError, helper.RegistrationState);
            // Cancel after the error hands the caller no account.
            object dialog = Field(helper, "dialog");
            dialog.GetType().GetMethod("ButtonClicked", Private).Invoke(dialog, new[] { Field(dialog, "btnCancel"), null });
            Assert.Equal(System.Windows.Forms.DialogResult.Cancel, Field(helper, "result"));
        }
        finally
        {
            RallaLixApp.StartBackend();
            RallaLixTests.Admin("show");
        }
        Assert.DoesNotContain(" erin ", RallaLixTests.Admin("show"));
    }

    // ---- forgot account ----

    // Asks for a forgotten password; returns the state each completion reported.
    static List<ForgetState> Forgot(string user)
    {
        var helper = new ForgetAccHelper();
        Open(helper);
        object dialog = Field(helper, "dialog");
        // Complete ends the progress; each end is one completion reported.
        var reports = new List<ForgetState>();
        ((INotifyPropertyChanged)dialog).PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == "progressBar" && !(bool)dialog.GetType().GetProperty("IsProgress").GetValue(dialog))
                lock (reports) reports.Add(helper.ForgettingState);
        };
        object byName = Field(dialog, "pswdRbtn");
        byName.GetType().GetProperty("IsChecked").SetValue(byName, (bool?)true);
        EnterAndNext(dialog, "nameTxt", user);
        RallaLixTests.WaitFor(() => { lock (reports) return reports.Count > 0; });
        // A second report would follow the reply at once.
        Thread.Sleep(500);
        lock (reports) return new List<ForgetState>(reports);
    }

    [Fact]
    public void AForgottenPasswordOfAKnownUserCompletesOnce()
    {
        Assert.Equal(ForgetState.Complete, Assert.Single(Forgot("alice")));
    }

    [Fact]
    public void AForgottenPasswordOfAnUnknownUserIsOneServerError()
    {
        Assert.Equal(ForgetState.ServerError, Assert.Single(Forgot("nobody")));
    }

    // ---- update check at start ----

    static string asked;

    // IsAppVersionValid as Main calls it, with installed version 2.1.7.0 and the backend's version
    // file "AVAILABLE REQUIRED UPGRADE" (or "none"); its question is answered with button. The
    // registry values and the backend's version file are put back afterwards.
    static bool VersionValid(string versionFile, string button)
    {
        BriroTecManager reg = Configuration.Instance.BriroTec;
        object installed = reg.GetValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION);
        object lastChecked = reg.GetValue(RegistryLocation.User, "LAST_CHECKED_VERSION");
        string before = RallaLixTests.Admin("show").Split('\n').First(l => l.StartsWith("version: ")).Substring("version: ".Length);
        try
        {
            reg.SetValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION, "2.1.7.0");
            RallaLixTests.Admin("version " + versionFile);
            bool valid = false;
            Exception error = null;
            asked = null;
            var t = new Thread(() =>
            {
                try
                {
                    LeafControlsTests.PressWhenShown<QuestionForm>(button, q => asked = q.Controls.Find("lblMessage", true)[0].Text);
                    valid = LeafClientApp.IsAppVersionValid(false);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(60000));
            if (error != null)
                throw new Exception("IsAppVersionValid failed", error);
            return valid;
        }
        finally
        {
            RallaLixTests.Admin("version " + before.Trim());
            if (installed == null)
                reg.DeleteValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION);
            else
                reg.SetValue(RegistryLocation.Machine, BriroTec.VAL_CURRENT_VERSION, installed);
            if (lastChecked == null)
                reg.DeleteValue(RegistryLocation.User, "LAST_CHECKED_VERSION");
            else
                reg.SetValue(RegistryLocation.User, "LAST_CHECKED_VERSION", lastChecked);
        }
    }

    [Fact]
    public void NoVersionFileOrTheSameVersionLetsTheStartGoOnWithoutAQuestion()
    {
        Assert.True(VersionValid("none", "btnNo"));
        Assert.Null(asked);
        Assert.True(VersionValid("2.1.7.0 2.0.0.0 2.1.0.0", "btnNo"));
        Assert.Null(asked);
    }

    [Fact]
    public void AnOptionalUpdateAsksAndOnlyYesEndsTheStart()
    {
        // At or above Upgrade: INSTALL; Yes opens the upgrade link and ends the start.
        Assert.False(VersionValid("2.2.0.0 2.0.0.0 2.1.0.0", "btnYes"));
        Assert.Equal(NorvaLor.Resources.WARNING_CHECK_VERSION1, asked);
        // Below Upgrade: AVAILABLE; No goes on.
        Assert.True(VersionValid("2.2.0.0 2.0.0.0 3.0.0.0", "btnNo"));
        Assert.Equal(NorvaLor.Resources.WARNING_CHECK_VERSION2, asked);
    }

    [Fact]
    public void AForcedUpdateAsksAndEndsTheStartEitherWay()
    {
        // Below Required, at or above Upgrade: FORCE_INSTALL; "Cancel" (btnYes) ends the start.
        Assert.False(VersionValid("2.3.0.0 2.2.0.0 2.1.0.0", "btnYes"));
        Assert.Equal(NorvaLor.Resources.WARNING_CHECK_VERSION3, asked);
        // Below Required and Upgrade: FORCE_AVAILABLE; "Upgrade Now" (btnNo) ends it too.
        Assert.False(VersionValid("2.3.0.0 2.2.0.0 3.0.0.0", "btnNo"));
        Assert.Equal(NorvaLor.Resources.WARNING_CHECK_VERSION3, asked);
    }
}
