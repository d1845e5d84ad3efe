/*
 * End-to-end tests of the program's jobs, each driving the grid, buttons and dialogs through a
 * Session that is disposed at the end of the test. Opened and MakeFile give a file whose users are
 * operator1, supervisor1 and admin1 in that order, so row numbers here name those users. The
 * argument built by Press names the dialog button to click, and Dialogs.Last() is the text of the
 * latest dialog shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UserManagementTool;
using Xunit;
using static Session;

/// <summary>
/// One test a job, each through MainForm as the program joins it, on files made by the stand-in
/// exporter.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartShowsTheButtonsAndTheGrid()
    {
        using (Session s = new Session())
        {
            Assert.Equal("Open", s.Get<Button>("openBtn").Text);
            // Runs before any file is opened, so the buttons exist and show from the start.
            Assert.True(s.Get<Button>("undoBtn").Visible && s.Get<CheckBox>("showPasswordBtn").Visible);
            Assert.Equal("User name", s.Grid.Columns[Name].HeaderText);
        }
    }

    [Fact]
    public void OpenListsTheUsers()
    {
        using (Session s = Opened())
        {
            Assert.Equal(new[] { "operator1", "supervisor1", "admin1" }, s.Names());
            // A loaded user's display cell holds "-", not the stored password.
            Assert.Equal("-", s[PasswordDisplay, 0]);
            Assert.Equal("2", s[Group, 2]);
            // 64 characters is the length of a hex SHA-256.
            Assert.Equal(64, s[Password, 0].ToString().Length);
            // "--" is what a user added and saved without a last update shows, as the save test
            // checks.
            Assert.NotEqual("--", s[LastUpdate, 0]);
        }
    }

    [Fact]
    public void EditRenamesRepasswordsRegroupsAndAddsAUser()
    {
        using (Session s = Opened())
        {
            Assert.True(s.Edit(Name, 0, "oper_x"));
            Assert.True(s.Edit(PasswordDisplay, 1, "abc"));
            Assert.True(s.Edit(Group, 0, 2));
            int row = s.Grid.NewRowIndex;
            Assert.True(s.Edit(Name, row, "new_user"));
            // Entering and leaving edit on a cell without changing it must not mark its row dirty;
            // IsDirty for row 2 stays 0.
            s.Grid.CurrentCell = s.Grid[Group, 2];
            s.Grid.BeginEdit(true);
            s.Grid.EndEdit();

            Assert.Equal(new[] { "oper_x", "supervisor1", "admin1", "new_user" }, s.Names());
            // This is the hex SHA-256 of "abc", so the typed password is hashed as soon as it is
            // entered.
            Assert.Equal("ba7636373b41d9e2f21ad155e806639ad2ece9a3b7841b1c721466f4d865d212", s[Password, 1]);
            // A changed password sets LastUpdateInt to -1.
            Assert.Equal("-1", s[LastUpdateInt, 1]);
            Assert.Equal("2", s[Group, 0].ToString());
            // The renamed row and the new row are dirty; the untouched row 2 is not.
            Assert.Equal(1, s[IsDirty, 0]);
            Assert.Equal("2", s[Group, 2]);
            Assert.Equal(0, s[IsDirty, 2]);
            Assert.Equal(1, s[IsDirty, row]);
        }
    }

    [Fact]
    public void DeleteRemovesTheUserOnlyAfterYes()
    {
        using (Session s = Opened())
        {
            // After No, all three users remain.
            s.ClickDelete(1, Press("No"));
            Assert.Equal(3, s.Names().Length);

            s.ClickDelete(1, Press("Yes"));
            Assert.Equal(new[] { "operator1", "admin1" }, s.Names());
            // The confirmation text is read by its name through Get, so the check does not depend
            // on the wording.
            Assert.Equal(s.Get<string>("DeleteRowConfirmation"), s.Dialogs.Last());
        }
    }

    [Fact]
    public void ShowPasswordShowsOnlyPasswordsTypedInThisSession()
    {
        using (Session s = Opened())
        {
            // A typed password is masked with one star per character: six for "typed1".
            s.Edit(PasswordDisplay, 0, "typed1");
            Assert.Equal("******", s.Grid[PasswordDisplay, 0].FormattedValue);

            // Calls the protected OnClick by name, as a real click would.
            s.Raise(s.Get<CheckBox>("showPasswordBtn"), "OnClick", EventArgs.Empty);
            Assert.Equal("typed1", s.Grid[PasswordDisplay, 0].FormattedValue);
            // A loaded password still shows a single star even with passwords shown.
            Assert.Equal("*", s.Grid[PasswordDisplay, 1].FormattedValue);
        }
    }

    [Fact]
    public void HeaderClicksSortAscendingThenDescending()
    {
        using (Session s = Opened())
        {
            // The first click sorts ascending by name; the second click sorts descending.
            s.ClickHeader(Name);
            Assert.Equal(new[] { "admin1", "operator1", "supervisor1" }, s.Names());
            s.ClickHeader(Name);
            Assert.Equal(new[] { "supervisor1", "operator1", "admin1" }, s.Names());
        }
    }

    [Fact]
    public void InformationShowsTheSettingsAndGroups()
    {
        using (Session s = Opened(MakeFile(passwordRules: true)))
        {
            s.Click("informationBtn", Press("Close"));
            // The file made with password rules gives minimum length 8 and complexity 1; the group
            // lines come from the file's group table.
            Assert.Contains("Minimum password length: 8", s.Dialogs.Last());
            Assert.Contains("Complex password: 1", s.Dialogs.Last());
            Assert.Contains("Administrator: 3", s.Dialogs.Last());
        }
    }

    [Fact]
    public void SaveWritesTheEditsBackWithTheSameKey()
    {
        string file = MakeFile();
        using (Session s = Opened(file))
        {
            s.Edit(Name, 0, "oper_x");
            s.Edit(Group, 0, 1);
            int row = s.Grid.NewRowIndex;
            s.Edit(Name, row, "new_user");
            s.Edit(PasswordDisplay, row, "pw_123");
            s.Edit(Group, row, 0);
            // Deletes admin1 before saving.
            s.ClickDelete(2, Press("Yes"));
            s.Click("saveBtn");
            // Saving clears the dirty mark.
            Assert.Equal(0, s[IsDirty, 0]);
        }
        using (Session s = Opened(file))
        {
            // Reopening with the same key shows the rename and the new user, with admin1 gone.
            Assert.Equal(new[] { "oper_x", "supervisor1", "new_user" }, s.Names());
            Assert.Equal("1", s[Group, 0]);
            Assert.Equal(64, s[Password, 2].ToString().Length);
            // The new user, given a password but never a last update, reads back "--" and a
            // 64-character hash.
            Assert.Equal("--", s[LastUpdate, 2]);
        }
    }

    [Fact]
    public void CloseAsksToSaveChanges()
    {
        string file = MakeFile();
        using (Session s = Opened(file))
        {
            s.Edit(Name, 0, "kept");
            // Yes saves and then closes; the third session sees "kept".
            s.Click("closeBtn", Press("Yes"));
            Assert.Equal(s.Get<string>("CloseWithDirty"), s.Dialogs.Last());
            Assert.True(s.Form.IsDisposed);
        }
        using (Session s = Opened(file))
        {
            s.Edit(Name, 0, "dropped");
            // No closes without saving, so "dropped" never reaches the file.
            s.Click("closeBtn", Press("No"));
            Assert.True(s.Form.IsDisposed);
        }
        using (Session s = Opened(file))
        {
            Assert.Equal("kept", s[Name, 0]);
        }
    }

    [Fact]
    public void CloseWithoutATopLevelUserCanGoBack()
    {
        using (Session s = Opened())
        {
            // admin1 is the only user at the highest level, so once it is deleted and saved,
            // closing gives a warning.
            s.ClickDelete(2, Press("Yes"));
            s.Click("saveBtn");
            s.Click("closeBtn", Press("Yes"));
            Assert.Equal(s.Get<string>("CloseWithNoHiLevelUser"), s.Dialogs.Last());
            // Yes to that warning keeps the form open, and No closes it.
            Assert.False(s.Form.IsDisposed);

            s.Click("closeBtn", Press("No"));
            Assert.True(s.Form.IsDisposed);
        }
    }

    [Fact]
    public void UndoAndRedoStepThroughAnEditAndADelete()
    {
        string file = MakeFile();
        using (Session s = Opened(file))
        {
            // Undo with no history changes nothing.
            s.Click("undoBtn");
            Assert.Equal(new[] { "operator1", "supervisor1", "admin1" }, s.Names());

            s.Edit(Name, 0, "oper_x");
            s.ClickDelete(1, Press("Yes"));
            Assert.Equal(new[] { "oper_x", "admin1" }, s.Names());

            s.Click("undoBtn");
            Assert.Equal(new[] { "oper_x", "supervisor1", "admin1" }, s.Names());
            s.Click("undoBtn");
            Assert.Equal(new[] { "operator1", "supervisor1", "admin1" }, s.Names());
            s.Click("redoBtn");
            Assert.Equal(new[] { "oper_x", "supervisor1", "admin1" }, s.Names());
            s.Click("redoBtn");
            Assert.Equal(new[] { "oper_x", "admin1" }, s.Names());
            // Redo past the last step changes nothing.
            s.Click("redoBtn");
            Assert.Equal(new[] { "oper_x", "admin1" }, s.Names());

            // Undoing only the delete before saving keeps supervisor1, and its 64-character
            // password, in the file.
            s.Click("undoBtn");
            s.Click("saveBtn");
        }
        using (Session s = Opened(file))
        {
            Assert.Equal(new[] { "oper_x", "supervisor1", "admin1" }, s.Names());
            Assert.Equal(64, s[Password, 1].ToString().Length);

            // Undo also removes a row added through the new-row line.
            s.Edit(Name, s.Grid.NewRowIndex, "new_user");
            s.Click("undoBtn");
            Assert.Equal(new[] { "oper_x", "supervisor1", "admin1" }, s.Names());
        }
    }
}
