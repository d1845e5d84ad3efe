/*
 * Checks the checks behind opening, editing, saving, encryption, SQLite queries and undo history,
 * mostly by driving a real MainForm through Session and comparing its last dialog with the form's
 * own message fields. Files come from the SecurityFileExport entry point, and Reencrypted builds
 * altered copies of them, so each case starts from a known valid file and breaks exactly one
 * thing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UserManagementTool;
using Xunit;
using static Session;

/// <summary>
/// The rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>Decrypts file, changes the plain data, hashes it again if asked, and encrypts it into a new file.</summary>
    static string Reencrypted(string file, Action<byte[]> change, bool rehash)
    {
        Crypt.Crypt crypt = new Crypt.Crypt();
        // Decrypt returns the plain length, and Get then copies that many bytes out of the Crypt
        // instance, so both calls must use the same instance in this order.
        int size = crypt.Decrypt(File.ReadAllBytes(file), Key);
        byte[] data = new byte[size];
        crypt.Get(data, size);
        change(data);
        if (rehash)
        {
            crypt.UpdateHashCode(data, Key);
        }
        size = crypt.Encrypt(data, Key);
        byte[] encrypted = new byte[size];
        crypt.Get(encrypted, size);
        // Appending a GUID gives a fresh sibling path, so the source file stays intact for later
        // cases.
        string path = file + Guid.NewGuid() + ".bin";
        File.WriteAllBytes(path, encrypted);
        return path;
    }

    /// <summary>
    /// Unless keyAnswer is given, the correct key is typed, so only the file's content or its
    /// presence can cause the refusal; an empty Names() shows that nothing was loaded.
    /// </summary>
    static void AssertOpenRefused(string file, string message, Action<Form> keyAnswer = null)
    {
        using (Session s = new Session())
        {
            s.Click("openBtn", ChooseFile(file), keyAnswer ?? TypeKey(Key));
            Assert.Equal(string.Format(s.Get<string>(message), file), s.Dialogs.Last());
            Assert.Empty(s.Names());
        }
    }

    [Fact]
    public void OpenRefusesAWrongKeyAVanishedFileAndForeignData()
    {
        string file = MakeFile();
        AssertOpenRefused(file, "InvalidKey", TypeKey("wrong"));
        // Flipping a bit without rehashing leaves the stored hash out of step with the data.
        AssertOpenRefused(Reencrypted(file, data => data[300] ^= 1, false), "InvalidFileType");
        AssertOpenRefused(Reencrypted(file, data => data[0] ^= 1, true), "InvalidFileType");
        Action<byte[]> otherVersion = data =>
        {
            // The version text "1.0.2" becomes "1.0.1" once its fifth character is set to '1'; the
            // hash is recomputed, so only the version differs.
            int at = Encoding.ASCII.GetString(data).IndexOf("1.0.2");
            data[at + 4] = (byte)'1';
        };
        AssertOpenRefused(Reencrypted(file, otherVersion, true), "InvalidFileType");

        string vanishing = MakeFile();
        // The file is deleted while the key dialog is showing, after it has been chosen but before
        // it is read.
        AssertOpenRefused(vanishing, "FileOpenFailed", form =>
        {
            File.Delete(vanishing);
            TypeKey(Key)(form);
        });

        using (Session s = Opened(file))
        {
            // Failed opens over an already loaded file must leave it loaded: the later save must
            // not write to the refused file, whose bytes are compared afterwards.
            string other = Reencrypted(file, data => data[0] ^= 1, true);
            byte[] before = File.ReadAllBytes(other);
            string unsupported = Reencrypted(file, otherVersion, true);
            s.Open(other, "wrong");
            s.Open(other, Key);
            s.Open(unsupported, Key);
            s.Click("saveBtn");
            Assert.Equal(before, File.ReadAllBytes(other));

            s.Open(unsupported, Key);
            s.Click("closeBtn");
            Assert.True(s.Form.IsDisposed);
        }
        using (Session s = Opened(file))
        {
            // The original file still opens with its three names after the session above.
            Assert.Equal(3, s.Names().Length);
        }
    }

    [Fact]
    public void NameRulesAskWhetherToKeepEditing()
    {
        using (Session s = Opened())
        {
            // Answering "No" drops the edit: Edit still returns true and the cell reverts to
            // "operator1".
            Assert.True(s.Edit(Name, 0, "admin1", Press("No")));
            Assert.Equal(string.Format(s.Get<string>("UserNameExisted"), "admin1"), s.Dialogs.Last());
            Assert.Equal("operator1", s[Name, 0]);

            Assert.True(s.Edit(Name, 0, "op-1", Press("No")));
            Assert.Equal(s.Get<string>("UserNameInvalid"), s.Dialogs.Last());
            Assert.Equal("operator1", s[Name, 0]);

            // Answering "Yes" keeps editing, so EndEdit fails and the cell stays in edit mode.
            Assert.False(s.Edit(Name, 1, "", Press("Yes")));
            Assert.Equal(s.Get<string>("UserNameInvalid"), s.Dialogs.Last());
            Assert.True(s.Grid.IsCurrentCellInEditMode);
        }
    }

    [Fact]
    public void PasswordsFollowTheFileRules()
    {
        using (Session s = Opened(MakeFile(passwordRules: true)))
        {
            // With the file's password rules on, "Abcdefg1" is rejected, the display stays "-",
            // and "Abcdef1!" passes with no further dialog.
            s.Edit(PasswordDisplay, 0, "Abcdefg1", Press("No"));
            Assert.Equal(s.Get<string>("PasswordRuleNotSatisfied"), s.Dialogs.Last());
            Assert.Equal("-", s[PasswordDisplay, 0]);

            s.Edit(PasswordDisplay, 0, "Abcdef1!");
            Assert.Equal("-1", s[LastUpdateInt, 0]);
            Assert.Single(s.Dialogs);
        }
        // A file without those rules rejects "ab" and blank input but accepts "abc".
        using (Session s = Opened())
        {
            s.Edit(PasswordDisplay, 0, "ab", Press("No"));
            s.Edit(PasswordDisplay, 0, "   ", Press("No"));
            Assert.Equal(2, s.Dialogs.Count);
            Assert.Equal("-", s[PasswordDisplay, 0]);

            s.Edit(PasswordDisplay, 0, "abc");
            Assert.Equal("-1", s[LastUpdateInt, 0]);
        }
    }

    [Fact]
    public void SaveRefusesRowsWithoutPasswordAndReadOnlyFilesAndReportsAFailedWrite()
    {
        string file = MakeFile();
        byte[] before = File.ReadAllBytes(file);
        using (Session s = Opened(file))
        {
            // The new-row index yields a row that has a name and no password.
            int row = s.Grid.NewRowIndex;
            s.Edit(Name, row, "no_password");
            s.Click("saveBtn", Press("OK"));
            Assert.Equal(s.Get<string>("InvalidRowData"), s.Dialogs.Last());
            Assert.Equal("error", s.Grid[PasswordDisplay, row].ErrorText);
            Assert.Equal(before, File.ReadAllBytes(file));

            File.SetAttributes(file, FileAttributes.ReadOnly);
            s.Click("saveBtn", Press("OK"));
            Assert.Equal(s.Get<string>("SecurityFileIsReadOnly"), s.Dialogs.Last());

            // A directory at the file's path makes the write fail; the invalid row is deleted
            // first so that validation passes.
            File.Delete(file);
            Directory.CreateDirectory(file);
            s.ClickDelete(row, Press("Yes"));
            s.Click("saveBtn", Press("OK"));
            Assert.Equal(s.Get<string>("SaveFailed"), s.Dialogs.Last());
        }
    }

    [Fact]
    public void CryptRefusesBrokenDataAndShortHeaders()
    {
        Crypt.Crypt crypt = new Crypt.Crypt();
        int size = crypt.Encrypt(new byte[200], Key);
        byte[] encrypted = new byte[size];
        crypt.Get(encrypted, size);

        // Truncated ciphertext, even by one byte, makes Decrypt return -1, and Get then returns
        // false.
        Assert.Equal(-1, crypt.Decrypt(encrypted.Take(size - 1).ToArray(), Key));
        Assert.Equal(-1, crypt.Decrypt(encrypted.Take(16).ToArray(), Key));
        Assert.False(crypt.Get(new byte[size], size));
        Assert.False(crypt.CheckHashCode(new byte[127], Key));
    }

    [Fact]
    public void SQLiteQueryReportsAFailedStatement()
    {
        // The temp file is empty, so the queried table does not exist.
        SQLiteQuery query = new SQLiteQuery(Path.GetTempFileName());
        query.Query = "SELECT * FROM missing_table";
        Assert.False(query.Execute());
        Assert.Null(query.QueryResult);
    }

    [Fact]
    public void HistoryDropsUndoneStepsWhenANewOneIsAdded()
    {
        Dictionary<string, object> first = new Dictionary<string, object>(), second = new Dictionary<string, object>();
        DataGridHistory history = new DataGridHistory();
        history.Add(first, new Dictionary<string, object>());
        Assert.Same(first, history.Undo());
        Assert.Null(history.Undo());

        // Adding a step after an undo drops the undone one, so Redo has nothing and one Undo
        // empties the history.
        history.Add(second, new Dictionary<string, object>());
        Assert.Null(history.Redo());
        Assert.Same(second, history.Undo());
        Assert.Null(history.Undo());
    }
}
