/*
 * Shows the locally stored profile and, on save, checks the form, stores the profile on this PC
 * first and then tries to upgrade the current session on the identity server. Paint fills the
 * fields from the shared AppState.Current each time the page loads, and Save_Click writes name,
 * email and phone into that same profile before calling SaveProfile. The server step runs only
 * with a session token plus an email and phone that pass LooksEmail and LooksPhone. Its result
 * replaces the session and is merged back into the profile, while failures are logged and shown
 * through Friendly with the local save kept.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.Text.RegularExpressions;
using BelveDex.Win.Services;

namespace BelveDex.Win.Views;

public sealed partial class ProfilePage : Page
{
    public ProfilePage()
    {
        InitializeComponent();
        // Repainting on every Loaded, not just once in the constructor, makes a return to the page
        // show the current AppState profile.
        Loaded += (_, _) => Paint();
    }

    private void Paint()
    {
        var state = AppState.Current;
        state.EnsureGuestProfile();
        var p = state.Profile;

        NameBox.Text = p.DisplayName;
        EmailBox.Text = p.Email;
        PhoneBox.Text = p.Phone;
        PasswordBox.Password = "";
        ConfirmBox.Password = "";
        AvatarText.Text = p.Initials;
        TypeLine.Text = string.Equals(p.AccountType, "member", StringComparison.OrdinalIgnoreCase)
            ? "Member account"
            : "Guest account";
        PasswordHint.Text = p.HasPassword
            ? "Password is set. Leave blank to keep it, or type a new one."
            : "Set a password to protect this profile.";
        StatusText.Text = "";
    }

    private void Social_Click(object sender, RoutedEventArgs e)
    {
        SocialLinks.Open((sender as FrameworkElement)?.Tag as string);
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        App.MainWindow?.ShowHome();
    }

    private async void Save_Click(object sender, RoutedEventArgs e)
    {
        var name = (NameBox.Text ?? "").Trim();
        var email = (EmailBox.Text ?? "").Trim();
        // Spaces and hyphens are stripped before validation, so "+1 555-123 4567" becomes
        // "+15551234567", eleven digits, which LooksPhone accepts.
        var phone = (PhoneBox.Text ?? "").Replace(" ", "").Replace("-", "").Trim();
        var pw = PasswordBox.Password ?? "";
        var conf = ConfirmBox.Password ?? "";

        if (name.Length is 0 or > 80)
        {
            StatusText.Text = "Enter a name (up to 80 characters).";
            return;
        }

        // Password rules apply only when either box has text. With both blank the existing
        // password is kept, and an empty pw is passed to UpgradeAsync below.
        if (pw.Length > 0 || conf.Length > 0)
        {
            if (pw.Length < 8 || pw.Length > 72)
            {
                StatusText.Text = "Password must be 8–72 characters.";
                return;
            }
            if (pw != conf)
            {
                StatusText.Text = "Passwords do not match.";
                return;
            }
        }

        var state = AppState.Current;
        state.Profile.DisplayName = name;
        state.Profile.Email = email;
        state.Profile.Phone = phone;

        if (string.IsNullOrWhiteSpace(state.Profile.AccountType))
            state.Profile.AccountType = "guest";

        state.SaveProfile();
        AvatarText.Text = state.Profile.Initials;

        // The button stays disabled during the server call and is re-enabled on the early return
        // or in finally, so a second click cannot start an overlapping upgrade.
        SaveBtn.IsEnabled = false;
        StatusText.Text = "Saved on this PC…";

        var guestToken = state.Session?.SessionToken ?? "";

        // Without a token, or with an email or phone that fails the local patterns, the profile
        // stays local-only and no request is made.
        if (string.IsNullOrWhiteSpace(guestToken) || !LooksEmail(email) || !LooksPhone(phone))
        {
            StatusText.Text = "Saved on this PC. Add a valid email and phone to sync this profile to your account.";
            SaveBtn.IsEnabled = true;
            PasswordBox.Password = "";
            ConfirmBox.Password = "";
            return;
        }

        try
        {
            var (updated, recovery) = await new IdentityClient().UpgradeAsync(
                state.IdentityBase,
                guestToken,
                name,
                email,
                phone,
                pw);

            state.Session = updated;
            // The length test is enough here because any non-empty password has already passed the
            // 8–72 check above and has now reached the server. A blank password leaves HasPassword
            // unchanged and never clears it.
            if (pw.Length >= 8)
                state.Profile.HasPassword = true;
            state.MergeProfileFromSession(updated);

            TypeLine.Text = string.Equals(state.Profile.AccountType, "member", StringComparison.OrdinalIgnoreCase)
                ? "Member account"
                : "Guest account";
            AvatarText.Text = state.Profile.Initials;
            PasswordHint.Text = state.Profile.HasPassword
                ? "Password is set. Leave blank to keep it, or type a new one."
                : "Set a password to protect this profile.";
            PasswordBox.Password = "";
            ConfirmBox.Password = "";

            // The recovery code appears only in this status text.
            StatusText.Text = string.IsNullOrWhiteSpace(recovery)
                ? "Profile saved."
                : "Profile saved. Recovery code (shown once): " + recovery;
        }
        catch (Exception ex)
        {
            AppLog.Error("profile-save", ex);
            StatusText.Text = Friendly(ex);
        }
        finally
        {
            SaveBtn.IsEnabled = true;
        }
    }

    private static bool LooksEmail(string v) =>
        Regex.IsMatch(
            v.ToLowerInvariant(),
            @"^[a-z0-9._%+\-]+@[a-z0-9.\-]+\.[a-z]{2,}$");

    /// <summary>
    /// Accepts an optional leading plus followed by 8 to 16 digits, applied to the number after
    /// Save_Click has stripped spaces and hyphens.
    /// </summary>
    private static bool LooksPhone(string v) =>
        Regex.IsMatch(v, @"^\+?[0-9]{8,16}$");

    /// <summary>
    /// Server error text is matched by case-insensitive substring tests in order, and the first
    /// match wins. For example, a message containing both "invalid email" and "401" yields "Email
    /// is not valid.".
    /// </summary>
    private static string Friendly(Exception ex)
    {
        var m = (ex.Message ?? "").ToLowerInvariant();
        if (m.Contains("invalid name"))
            return "Name is not valid.";
        if (m.Contains("invalid email"))
            return "Email is not valid.";
        if (m.Contains("invalid phone"))
            return "Phone is not valid.";
        if (m.Contains("invalid password"))
            return "Password must be 8–72 characters.";
        if (m.Contains("already_taken") || m.Contains("taken"))
            return "That email or phone is already in use.";
        if (m.Contains("401") || m.Contains("unauthorized"))
            return "Session expired. Reopen the app and try again.";
        return "Could not sync to server. Profile is still saved on this PC.";
    }
}
