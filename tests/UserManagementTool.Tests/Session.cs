using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UserManagementTool;
using Xunit;

// MainForm keeps its temporary databases at one fixed path, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a shown MainForm through its own controls, grid events and handlers, and answers the
/// modal dialogs it opens, from a timer, in the order given. Dialogs lists the text of each of the
/// program's own dialogs.
/// </summary>
sealed class Session : IDisposable
{
    public const string Key = "secret";
    public const int Delete = 0, Name = 1, PasswordDisplay = 2, Group = 3, LastUpdate = 4, Password = 5, IsDirty = 6, LastUpdateInt = 7;
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    public readonly MainForm Form = new MainForm();
    public readonly List<string> Dialogs = new List<string>();
    readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
    readonly HashSet<Form> seen = new HashSet<Form>();
    readonly Timer timer = new Timer { Interval = 50 };

    public Session()
    {
        Form.Show();
        timer.Tick += answerDialogs;
        timer.Start();
    }

    /// <summary>A new window with file, made by the stand-in exporter unless given, opened.</summary>
    public static Session Opened(string file = null, string key = Key)
    {
        Session session = new Session();
        session.Open(file ?? MakeFile(), key);
        return session;
    }

    public static string MakeFile(bool passwordRules = false)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
        string[] args = passwordRules ? new[] { path, Key, "--password-rules" } : new[] { path, Key };
        Assembly.Load("SecurityFileExport").EntryPoint.Invoke(null, new object[] { args });
        return path;
    }

    public T Get<T>(string field)
    {
        return (T)typeof(MainForm).GetField(field, Private).GetValue(Form);
    }

    public DataGridView Grid { get { return Get<DataGridView>("dataGridView1"); } }

    public object this[int column, int row] { get { return Grid[column, row].Value; } }

    public string[] Names()
    {
        return Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[Name].Value.ToString()).ToArray();
    }

    public void Open(string file, string key)
    {
        Click("openBtn", ChooseFile(file), TypeKey(key));
    }

    public void Click(string button, params Action<Form>[] dialogAnswers)
    {
        Answer(dialogAnswers);
        Get<Button>(button).PerformClick();
    }

    /// <summary>Types text, or picks a list position in a combo cell, as the grid's editor would.</summary>
    public bool Edit(int column, int row, object value, params Action<Form>[] dialogAnswers)
    {
        Answer(dialogAnswers);
        Grid.CurrentCell = Grid[column, row];
        Grid.BeginEdit(true);
        ComboBox box = Grid.EditingControl as ComboBox;
        if (box != null)
        {
            box.SelectedIndex = (int)value;
        }
        else
        {
            Grid.EditingControl.Text = (string)value;
        }
        return Grid.EndEdit();
    }

    /// <summary>Calls one of the grid's protected On... methods, which raise its events.</summary>
    public void Raise(object control, string method, EventArgs e)
    {
        control.GetType().GetMethod(method, Private, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }

    /// <summary>Presses and releases the mouse on a column header, as the grid receives it.</summary>
    public void ClickHeader(int column)
    {
        System.Drawing.Rectangle header = Grid.GetColumnDisplayRectangle(column, true);
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, header.X + header.Width / 2, Grid.ColumnHeadersHeight / 2, 0);
        Raise(Grid, "OnMouseDown", e);
        Raise(Grid, "OnMouseUp", e);
        Raise(Grid, "OnMouseClick", e);
    }

    public void ClickDelete(int row, params Action<Form>[] dialogAnswers)
    {
        Answer(dialogAnswers);
        Grid.CurrentCell = Grid[Name, row];
        Raise(Grid, "OnCellContentClick", new DataGridViewCellEventArgs(Delete, row));
    }

    public void Answer(params Action<Form>[] dialogAnswers)
    {
        foreach (Action<Form> answer in dialogAnswers)
        {
            answers.Enqueue(answer);
        }
    }

    public static Action<Form> Press(string text)
    {
        return form => form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
    }

    public static Action<Form> ChooseFile(string path)
    {
        return form =>
        {
            form.Controls.OfType<ComboBox>().First(c => c.Text == "data.bin").Text = path;
            Press("Open")(form);
        };
    }

    public static Action<Form> TypeKey(string key)
    {
        return form =>
        {
            form.Controls.OfType<TextBox>().Single().Text = key;
            Press("OK")(form);
        };
    }

    private void answerDialogs(object sender, EventArgs e)
    {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
            if (form == Form || form is SaveDataForm || !form.Visible || !seen.Add(form))
            {
                continue;
            }
            if (form.GetType().Namespace == typeof(MainForm).Namespace && !(form is EnterEncKeyForm))
            {
                Dialogs.Add(string.Join("\n", form.Controls.OfType<Control>().Where(c => c is Label || c is TextBox).Select(c => c.Text)));
            }
            if (answers.Count > 0)
            {
                answers.Dequeue()(form);
            }
            else
            {
                form.Close();
            }
        }
    }

    public void Dispose()
    {
        Form.Dispose();
        timer.Dispose();
    }
}
