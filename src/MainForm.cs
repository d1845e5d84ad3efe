/*
 * Edits the user list stored in an encrypted security file through a grid. Opening a file asks for
 * a key, decrypts the file, checks its hash, parses a 128-byte header and writes the remaining
 * bytes out as a SQLite database, whose groups fill the grid's combo column and whose users fill
 * the grid. Each accepted cell edit is validated, a new password is hashed into a hidden column, a
 * dirty flag is set in another hidden column, and the change goes into a DataGridHistory as an
 * undo and redo pair that updateCell replays. Saving builds a new database from the group list and
 * the grid, puts the opened header in front, encrypts the result with the opened key and
 * overwrites the file. Most handlers return at once until an open succeeds, because only a
 * successful open assigns history. Closing offers to save unsaved changes and warns when no user
 * belongs to the highest-level group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace UserManagementTool
{
    /// <summary>
    /// State lives in fields: the open file's path, key and header, the undo history, and the
    /// per-edit values that CellBeginEdit captures, CellValidating marks and CellEndEdit consumes.
    /// </summary>
    public class MainForm : Form
    {
        //--ファイルデータ--
        private static String TmpDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\UserManagementTool";
        /// <summary>
        /// Holds a copy of the database as last opened or saved; the constructor deletes it and the
        /// close check queries it for the highest-level user count.
        /// </summary>
        private String TmpDBPath = TmpDir + @".\tmp.db";
        /// <summary>
        /// Rebuilt from scratch on every save and then encrypted into the security file. An open
        /// reads the file's database here first, so a refused file leaves tmp.db as it was.
        /// </summary>
        private String SaveDBPath = TmpDir + @".\save.db";

        //--文字列定義--
        private String InvalidRowData = Properties.Resources.ERR_InvalidRowData;
        private String PasswordRuleNotSatisfied = Properties.Resources.ERR_PasswordRuleNotSatisfied;
        /// <summary>
        /// Used as a format string with the duplicate name from the editor as its argument.
        /// </summary>
        private String UserNameExisted = Properties.Resources.ERR_UserNameExisted;
        private String UserNameInvalid = Properties.Resources.ERR_UserNameInvalid;
        private String InvalidKey = Properties.Resources.ERR_InvalidKey;
        /// <summary>
        /// Used as a format string with the selected file name as its argument.
        /// </summary>
        private String InvalidFileType = Properties.Resources.ERR_InvalidFileType;
        private String FileOpenFailed = Properties.Resources.ERR_FileOpenFailed;
        private String DataCreationFailed = Properties.Resources.ERR_DataCreationFailed;
        private String DeleteRowConfirmation = Properties.Resources.CNF_DeleteRowConfirmation;
        private String SecurityFileIsReadOnly = Properties.Resources.ERR_SecurityFileIsReadOnly;
        private String SaveFailed = Properties.Resources.ERR_SaveFailed;

        /// <summary>
        /// Close prompts are shown in a ConfirmDialog; for CloseWithDirty a Yes means save first,
        /// and for CloseWithNoHiLevelUser a Yes cancels the close.
        /// </summary>
        private String CloseWithDirty = Properties.Resources.WRN_CloseWithDirty;
        private String CloseWithNoHiLevelUser = Properties.Resources.WRN_CloseWithNoHiLevelUser;
        
        //--編集情報--
        private Boolean isCurrentCellDirty = false;
        /// <summary>
        /// Cell value captured by CellBeginEdit; CellEndEdit puts it back when the edit was
        /// rejected or left unchanged, and otherwise records it as the undo value.
        /// </summary>
        private object orgData;
        /// <summary>
        /// The row's dirty flag as CellBeginEdit found it, _IsNew_ for a row that had none yet;
        /// CellEndEdit records it for undo.
        /// </summary>
        private int orgIsDirty;

        /// <summary>
        /// Path of the file from the last successful open; save checks its attributes and
        /// overwrites it.
        /// </summary>
        private string securityFile = "";       //* セキュリティファイル名
        /// <summary>
        /// Null until an open succeeds, and most handlers return while it is null; each successful
        /// open replaces it, so undo steps from an earlier file are dropped.
        /// </summary>
        private DataGridHistory history;        //* Gridデータ履歴
        /// <summary>
        /// Set by a row deletion and cleared by save; it is needed because a deleted row leaves no
        /// dirty flag behind for the close check to find.
        /// </summary>
        private Boolean someRowDeleted;         //* ユーザー削除フラグ
        
        /// <summary>
        /// Key entered for the open file; save encrypts with the same key.
        /// </summary>
        private string key = "";

        /// <summary>
        /// Header and database bytes of the open file; save reuses its orgHeader unchanged and
        /// validatePassword reads its policy bytes.
        /// </summary>
        private UserData decryptedData;	//* セキュリティファイルのヘッダ
        /// <summary>
        /// Filled from db_information by initDbInformation and written back unchanged by
        /// insertDbInformation during save.
        /// </summary>
        private String dataVersion = "";    //* セキュリティファイルのバージョン

        /// <summary>
        /// Compared with the first four header bytes after decryption; a mismatch is reported as a
        /// wrong file type.
        /// </summary>
        private const UInt32 EXPORT_FILE_SIGNATURE = 0xF1C8E430U;	        // エクスポートファイル識別子
        /// <summary>
        /// Length of the hash that follows the signature in the header.
        /// </summary>
        private const UInt32 EXPORT_FILE_HASH_LEN = 32;		                // ハッシュ長(バイト)
        private const UInt32 EXPORT_FILE_RESERVED1 = 2;		                // 予約1のサイズ(バイト)
        /// <summary>
        /// The parsed fields take 4 + 32 + 4 + 1 + 1 + 2 + 2 + 2 = 48 bytes, and this 80-byte tail
        /// brings the header to the 128 bytes that Header and UserData split at.
        /// </summary>
        private const UInt32 EXPORT_FILE_RESERVED2 = 80;	                // 予約2のサイズ(バイト)
        /// <summary>
        /// Size of the buffer getHashPassword fills, so every stored password hash is a
        /// 64-character string.
        /// </summary>
        private const UInt32 ENCRYPT_PASSWORD_LEN = 64;   // パスワードの長さ

        //* ヘッダデータ
        public struct Header
        {
            /// <summary>
            /// Fields are read in file order at offsets 0 signature, 4 hash, 36 download level, 40
            /// and 41 the two flag bytes, 42 to 43 reserved, 44 minimum length and 46 complexity;
            /// bytes 48 to 127 are not parsed but survive in orgHeader.
            /// </summary>
            public UInt32 signature;														//* シグネチャ
            public Byte[] hash;																//* ハッシュ(暗号化なし)
            public UInt32 downloadLevel;													//* ダウンロード可能レベル
            public Byte enablePasswordManagement;													//* パスワード管理のON/OFF
            public Byte enablePasswordStrength;														//* パスワード強度をチェックするかどうか
            public UInt16 passwordMinLength;												//* 最短パスワードの文字数
            /// <summary>
            /// validatePassword applies the complex-password pattern only when this value and both
            /// enable bytes equal 1.
            /// </summary>
            public UInt16 isComplexPassword;												//* 複雑化を満たしているか
            /// <summary>
            /// The first 128 bytes exactly as decrypted; Encrypt writes them back verbatim, so
            /// header fields this struct does not parse keep their values across a save.
            /// </summary>
            public Byte[] orgHeader;

            /// <summary>
            /// data must hold at least 128 bytes or the first Array.Copy throws; BitConverter reads
            /// each number in the machine's byte order.
            /// </summary>
            public Header(Byte[] data)
            {
                orgHeader = new byte[128];
                Array.Copy(data, 0, orgHeader, 0, 128);
                Byte[] u32buf = new Byte[4];
                Byte[] u16buf = new Byte[2];
                UInt32 ofs = 0;

                //* シグネチャ (U32)
                Array.Copy(data, u32buf, 4);
                signature = BitConverter.ToUInt32(u32buf, 0);
                ofs += 4;

                //* ハッシュ取得
                hash = new byte[EXPORT_FILE_HASH_LEN];
                Array.Copy(data, ofs, hash, 0, EXPORT_FILE_HASH_LEN);
                ofs += EXPORT_FILE_HASH_LEN;

                //* ダウンロード可能レベル (U32)
                Array.Copy(data, ofs, u32buf, 0, 4);
                downloadLevel = BitConverter.ToUInt32(u32buf, 0);
                ofs += 4;

                //* パスワード管理
                enablePasswordManagement = data[ofs];
                ofs++;

                //* パワード強度チェック
                enablePasswordStrength = data[ofs];
                ofs++;

                //* 予約
                ofs += 2;

                //* MIN文字数 (U16)
                Array.Copy(data, ofs, u16buf, 0, 2);
                passwordMinLength = BitConverter.ToUInt16(u16buf, 0);
                ofs += 2;

                //* 複雑化チェック (U16)
                Array.Copy(data, ofs, u16buf, 0, 2);
                isComplexPassword = BitConverter.ToUInt16(u16buf, 0);
            }
        };

        /// <summary>
        /// Splits decrypted bytes into the 128-byte header and the rest, which is the SQLite
        /// database image; a default value, as toUserData builds for null input, has null arrays
        /// and is marked only by isError.
        /// </summary>
        public struct UserData
        {
            public Header header;
            public Byte[] data;
            public Boolean isError;

            /// <summary>
            /// Exactly 128 input bytes yield an empty data array; fewer make the Header constructor
            /// throw.
            /// </summary>
            public UserData(Byte[] allData)
            {
                header = new Header(allData);
                data = new byte[allData.Length - 128];
                Array.Copy(allData, 128, data, 0, allData.Length - 128);
                isError = false;
            }
        };

        //--画面制御--
        private const string SortOrderNone = "None";
        /// <summary>
        /// These strings travel as the Value of sort entries in the history and are mapped to and
        /// from SortOrder and ListSortDirection.
        /// </summary>
        private const string SortOrderAscending = "Ascending";
        private const string SortOrderDescending = "Descending";

        /// <summary>
        /// Grid column positions: the delete button and the four designer columns bound by
        /// DataPropertyName come first, and binding the seven-column DataTable appends password,
        /// is_dirty and last_update_int as 5, 6 and 7.
        /// </summary>
        private const int DeleteButtonColumn = 0;
        private const int NameColumn = 1;
        private const int PasswordDisplayColumn = 2;
        private const int GroupColumn = 3;
        private const int LastUpdateColumn = 4;
        private const int ActPasswordColumn = 5;
        private const int IsDirtyFlagColumn = 6;
        private const int ActLastUpdateColumn = 7;

        /// <summary>
        /// Row index of the column header row; history entries with this row describe a sort rather
        /// than a cell edit.
        /// </summary>
        private const int HeaderRow = -1;

        //--入力可能なシステム情報--
        private const string SupportedDbVersion = "1.0.2";

        //----
        private const string HashValueString = "-";

        /// <summary>
        /// Values of the hidden is_dirty column, tested as bits; CellEndEdit only ever ORs in
        /// _IsDirty_, while _IsNew_ appears in undo entries for a row that had no flag yet.
        /// </summary>
        private const int _IsNotDirty_ = 0;
        private const int _IsDirty_ = 1;
        private const int _IsNew_ = 2;

        /// <summary>
        /// validateUserName returns these and validatePassword returns _VALID or the _PWD_ set; the
        /// two sets reuse the same numbers, so each result is read only by its own switch.
        /// </summary>
        private const int _VALID = 0x00;
        private const int _NAME_CANCEL_NEW_NAME         = 0x01;
        private const int _NAME_ALREADY_EXISTS          = 0x02;
        private const int _NAME_INVALID                    = 0x03;

        private const int _PWD_CANCEL_NEW_PWD = 0x01;
        private const int _PWD_NULL = 0x02;
        private const int _PWD_NOT_SATISFIED_RULE = 0x03;
        private const int _PWD_NOT_CHANGED = 0x04;

        /// <summary>
        /// Both work files are deleted at start-up so an open begins from fresh ones; if the folder
        /// does not exist, File.Exists is false and nothing is deleted.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            // アイコン設定
            this.Icon = UserManagementTool.Properties.Resources.Peltetro_pictogram_disktop32;

            if (File.Exists(TmpDBPath))
            {
                File.Delete(TmpDBPath);
            }
            if (File.Exists(SaveDBPath))
            {
                File.Delete(SaveDBPath);
            }
        }

        /// <summary>
        /// Runs Crypt.Decrypt and copies out its result; a -1 size or a failed Get gives null,
        /// which openBtn_Click reports as a wrong key.
        /// </summary>
        private Byte[] decrypt(Byte[] data, String key)
        {
            Crypt.Crypt crypt = new Crypt.Crypt();
            int size = crypt.Decrypt(data, key);
            if (size == -1) return null;
            Byte[] ret = new Byte[size];
            if (crypt.Get(ret, size) == false)
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Passes the decrypted bytes and key to Crypt.CheckHashCode; openBtn_Click treats false as
        /// a file of the wrong type.
        /// </summary>
        public bool isValidHash(Byte[] data, String key)
        {
            Crypt.Crypt crypt = new Crypt.Crypt();
            return crypt.CheckHashCode(data, key);
        }
        /// <summary>
        /// The 64 bytes from Crypt.GetHash are turned into text with ASCII decoding, and that
        /// string is what goes into the hidden password column and then into the database.
        /// </summary>
        private string getHashPassword(string password)
        {
            byte[] hash = new byte[ENCRYPT_PASSWORD_LEN];
            Crypt.Crypt crypt = new Crypt.Crypt();
            crypt.GetHash(hash, password, (Int32)ENCRYPT_PASSWORD_LEN);
            return Encoding.ASCII.GetString(hash);
        }

        /// <summary>
        /// Null input gives a default UserData with isError set; otherwise the bytes are split by
        /// the UserData constructor, which throws for input shorter than 128 bytes.
        /// </summary>
        private UserData toUserData(Byte[] data, String key)
        {
            if(data == null)
            {
                UserData error = new UserData();
                error.isError = true;
                return error;
            }
            return new UserData(data);
        }

        /// <summary>
        /// Builds header plus database in one buffer, has Crypt update the hash over it and then
        /// encrypts it; a 4096-byte database makes a 4224-byte buffer, and a negative size from
        /// Crypt gives null.
        /// </summary>
        private byte[] Encrypt(ref UserData data, String key)
        {
            Crypt.Crypt crypt = new Crypt.Crypt();
            crypt.Clear();
            Byte[] target = new byte[data.header.orgHeader.Length + data.data.Length];

            //* hashの計算
            Array.Copy(data.header.orgHeader, 0, target, 0, data.header.orgHeader.Length);
            Array.Copy(data.data, 0, target, data.header.orgHeader.Length, data.data.Length);
            crypt.UpdateHashCode(target, key);

            Int32 encSize = crypt.Encrypt(target, key);
            if (encSize < 0)
            {
                return null;
            }

            Byte[] ret = new Byte[encSize];
            crypt.Get(ret, encSize);

            return ret;
        }

        /// <summary>
        /// Reads the whole file in a single Read call; any exception, such as a missing or locked
        /// file, gives null.
        /// </summary>
        private Byte[] getFileData(String fname)
        {
            Byte[] fileData;    //* メインデータ
            try
            {
                //* ファイルからデータを読み出し
                System.IO.FileStream fs = new FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                fileData = new Byte[fs.Length];
                fs.Read(fileData, 0, fileData.Length);
                fs.Close();
            }
            catch (Exception)
            {
                return null;
            }
            return fileData;
        }

        /// <summary>
        /// True for null, DBNull, or an index out of range, so callers can probe the hidden columns
        /// of any row, including the placeholder new row.
        /// </summary>
        private bool isNullCell(int rowIndex, int columnIndex)
        {
            try
            {
                if (dataGridView1[columnIndex, rowIndex].Value == null ||dataGridView1[columnIndex, rowIndex].Value is System.DBNull)
                { return true; }
            }
            catch (ArgumentOutOfRangeException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A new SQLiteQuery is opened on the file for each call; a failed Execute gives null, and
        /// callers treat any non-null table, even for INSERT, as success.
        /// </summary>
        private DataTable execQuery(String dbPath, String queryString)
        {
            SQLiteQuery query = new SQLiteQuery(dbPath);
            query.Query = queryString;

            if (query.Execute() == false)
            {
                return null;
            }
            return query.QueryResult;
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a SQL string literal: it's becomes it''s;
        /// null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// An empty or failed query returns false; otherwise only a row keyed Version sets
        /// dataVersion, and with no such row dataVersion keeps its earlier value while the method
        /// still returns true.
        /// </summary>
        private bool initDbInformation(string dbPath)
        {
            DataTable dt = execQuery(dbPath, @"SELECT * FROM db_information");

            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }

            //* バージョン
            foreach (DataRow row in dt.Rows)
            {
                if (row["KEY"].Equals("Version"))
                {
                    dataVersion = row["value"].ToString();
                }
            }

            return true;
        }

        /// <summary>
        /// A query failure or an empty group table returns false before the combo list is touched,
        /// so a failed open leaves the previous group list in place.
        /// </summary>
        private bool initGroupListView(string dbPath)
        {
            DataTable result = execQuery(dbPath, @"SELECT name, group_id, security_level FROM user_group");
            if (result == null || result.Rows.Count == 0)
            {
                return false;
            }

            DataTable groupTable = new DataTable("group_list");
            groupTable.Columns.Add("display", typeof(System.String));
            // Typed as String, so a list position is held as text such as "2", the same form the
            // combo cells compare against.
            groupTable.Columns.Add("value", typeof(System.String));
            groupTable.Columns.Add("index", typeof(System.Int32));
            groupTable.Columns.Add("security_level", typeof(Int32));
            for (int index = 0; index < result.Rows.Count; index++)
            {
                // Argument order makes value the list position and index the group_id: the third
                // group with id 7 becomes display name, value "2", index 7.
                groupTable.Rows.Add(result.Rows[index]["name"], index, result.Rows[index]["group_id"], int.Parse(result.Rows[index]["security_level"].ToString()));
            }

            // ユーザグループ一覧
            group_name.DataSource = groupTable;
            group_name.DisplayMember = "display";
            group_name.ValueMember = "value";

            return true;
        }

        /// <summary>
        /// Maps a group name to its list position from the value column, or null when no name
        /// matches; with duplicate names the first match wins.
        /// </summary>
        private object getGroupIndex(String groupName)
        {
            DataTable groupList = (DataTable)group_name.DataSource;
            foreach (DataRow row in groupList.Rows)
            {
                if (row["display"].Equals(groupName))
                {
                    return row["value"];
                }
            }
            return null;
        }

        /// <summary>
        /// The reverse mapping used on save, from list position back to the group_id in the index
        /// column: position 2 gives "7" in the example above; a position past the list end throws.
        /// </summary>
        private string groupIndexByListOrder(int listOrder)
        {
            DataTable groupList = (DataTable)group_name.DataSource;
            return groupList.Rows[listOrder]["index"].ToString();
        }

        /// <summary>
        /// fileName is set only when the user confirms a file.
        /// </summary>
        private bool selectFile(out String fileName)
        {
            fileName = null;
            //OpenFileDialogクラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();

            //はじめのファイル名を指定する
            ofd.FileName = "data.bin";

            //はじめに表示されるフォルダを指定する
            ofd.InitialDirectory = @"C:\USBStorage\UserManagement";
            //[ファイルの種類]に表示される選択肢を指定する
            ofd.Filter = "Security Data(*.bin)|*.bin|All Files(*.*)|*.*";
            //[ファイルの種類]ではじめに選択されるものを指定する
            ofd.FilterIndex = 1;
            //タイトルを設定する
            ofd.Title = "Select security data file.";
            //ダイアログボックスを閉じる前に現在のディレクトリを復元するようにする
            ofd.RestoreDirectory = true;

            //ダイアログを表示する
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ofd.Dispose();
                fileName = ofd.FileName;
                return true;
            }
            ofd.Dispose();
            return false;
        }

        /// <summary>
        /// Parses a count of seconds since the Unix epoch and converts it to local time, so 86400
        /// is one day past the epoch; a negative value returns default(DateTime), which
        /// fillDataGridView shows as "--", and non-numeric text makes double.Parse throw.
        /// </summary>
        private DateTime stringToDateTime(string dt)
        {
            double iDt = double.Parse(dt);
            if (iDt < 0)
            {
                return new DateTime();
            }

            // 1970/1/1
            DateTime dtGmt = new DateTime(1970, 1, 1, 0, 0, 0);
            dtGmt = dtGmt.AddSeconds(iDt);

            // localtime
            dtGmt = TimeZone.CurrentTimeZone.ToLocalTime(dtGmt);

            return dtGmt;
        }

        /// <summary>
        /// Every loaded row starts clean, shows "-" in place of its password, and keeps its stored
        /// hash and numeric timestamp in the hidden columns; users whose group_id matches no group
        /// are left out by the INNER JOIN.
        /// </summary>
        private bool fillDataGridView(string dbPath)
        {
            // カラム:プロパティ名設定
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[7]{new DataColumn("name"),
                                                    new DataColumn("password_disp"), 
                                                    new DataColumn("group_name"), 
                                                    new DataColumn("last_update"), 
                                                    new DataColumn("password"),
                                                    new DataColumn("is_dirty", typeof(System.Int32)),
                                                    new DataColumn("last_update_int") });
            // Read-only at the table level, so the displayed date cannot be edited in the grid;
            // the value save writes back is the hidden last_update_int.
            dt.Columns["last_update"].ReadOnly = true;

            // DBからデータ選択
            DataTable result = execQuery(dbPath, @"SELECT users.name, users.password, user_group.name, users.last_update FROM users INNER JOIN user_group ON user_group.group_id = users.group_id");

            // dataTableへ
            foreach (DataRow row in result.Rows)
            {
                DataRow r = dt.NewRow();
                r["name"] = row[0].ToString();
                r["password_disp"] = HashValueString;
                // The combo column stores the group's list position, not its name or group_id.
                r["group_name"] = getGroupIndex(row[2].ToString());
                DateTime lastTime = stringToDateTime(row[3].ToString());
                if (lastTime.Equals(new DateTime()))
                {
                    r["last_update"] = "--";
                }
                else
                {
                    r["last_update"] = lastTime.ToString();
                }
                r["password"] = row[1].ToString();
                r["is_dirty"] = _IsNotDirty_;
                // The column has no type, so the number is held as text; appendQueryForCreateUser
                // later casts it to string and writes it into the INSERT unquoted.
                r["last_update_int"] = double.Parse(row[3].ToString());
                dt.Rows.Add(r);
            }

            // DataGridView
            dataGridView1.DataSource = dt;
            // The hidden columns exist only after the bind auto-generates them.
            dataGridView1.Columns[IsDirtyFlagColumn].Visible = false;
            dataGridView1.Columns[ActPasswordColumn].Visible = false;
            dataGridView1.Columns[ActLastUpdateColumn].Visible = false;

            return true;
        }

        /// <summary>
        /// Shows the message modally over this form and disposes the dialog afterwards.
        /// </summary>
        private void ShowMessage(string str)
        {
            MessageDialog dlg = new MessageDialog(str);
            dlg.ShowDialog(this);
            dlg.Close();
            dlg.Dispose();
        }

        /// <summary>
        /// Steps run in order: decrypt, hash check, header parse, signature, write the database
        /// image, version, groups, users. Each failure returns before reaching the history
        /// assignment and the file name, key and header beside it, so a file already open keeps
        /// them.
        /// </summary>
        private void openBtn_Click(object sender, EventArgs e)
        {
            //* セキュリティファイル(.bin)を開く
            String fileName;
            if (selectFile(out fileName) == false)
            {
                return;
            }

            // The folder must exist before the database image is written into it below.
            if (!Directory.Exists(TmpDir))
            {
                Directory.CreateDirectory(TmpDir);
            }

            //* 暗号キーを入力
            EnterEncKeyForm keyform = new EnterEncKeyForm();
            if (keyform.ShowDialog(this) == DialogResult.OK)
            {
                // The file is read only after the key dialog returns OK, so cancelling it changes
                // nothing.
                Byte[] fileData = getFileData(fileName);
                if (fileData == null)
                {
                    keyform.Dispose();
                    ShowMessage(FileOpenFailed);
                    return;
                }
                //* data.bin 復号
                Byte[] data = decrypt(fileData, keyform.key);
                if (data == null)
                {
                    keyform.Dispose();
                    ShowMessage(InvalidKey);
                    return;
                }

                if(isValidHash(data, keyform.key) == false)
                {
                    keyform.Dispose();
                    ShowMessage(String.Format(InvalidFileType, fileName));
                    return;
                }

                //* data.bin のデコード
                UserData userData = toUserData(data, keyform.key); 
                if (userData.isError == true)
                {
                    keyform.Dispose();
                    ShowMessage(String.Format(InvalidFileType, fileName));
                    return;
                }

                if (userData.header.signature != EXPORT_FILE_SIGNATURE)
                {
                    keyform.Dispose();
                    ShowMessage(String.Format(InvalidFileType, fileName));
                    return;
                }

                //* データベース初期化
                try
                {
                    // The decrypted database goes to save.db first; tmp.db is overwritten only
                    // after version, groups and users all load.
                    File.WriteAllBytes(SaveDBPath, userData.data);

                    //* バージョン情報取得
                    String loadedVersion = dataVersion;
                    if (!this.initDbInformation(SaveDBPath))
                    {
                        keyform.Dispose();
                        File.Delete(SaveDBPath);
                        ShowMessage(DataCreationFailed);
                        return;
                    }

                    //* 入力可能なバージョン
                    if (!dataVersion.Equals(SupportedDbVersion))
                    {
                        keyform.Dispose();
                        File.Delete(SaveDBPath);
                        dataVersion = loadedVersion;
                        ShowMessage(String.Format(InvalidFileType, fileName));
                        return;
                    }

                    //* ユーザグループ
                    if (!this.initGroupListView(SaveDBPath))
                    {
                        keyform.Dispose();
                        File.Delete(SaveDBPath);
                        ShowMessage(DataCreationFailed);
                        return;
                    }

                    //* ユーザー一覧
                    this.fillDataGridView(SaveDBPath);
                    // tmp.db now mirrors the database just opened, which is what the close check
                    // counts users in.
                    File.Copy(SaveDBPath, TmpDBPath, true);
                }
                catch(Exception)
                {
                    keyform.Dispose();
                    ShowMessage(DataCreationFailed);
                    return;
                }
                // The first successful open is what enables the history-guarded handlers.
                history = new DataGridHistory();
                securityFile = fileName;
                key = keyform.key;
                decryptedData = userData;
            }
            keyform.Dispose();
        }

        private void InformationBtn_Click(object sender, EventArgs e)
        {
            if (history == null) return;

            // The group column is passed along because its DataSource holds the group list.
            InformationForm info = new InformationForm(decryptedData.header, this.group_name);
            info.ShowDialog(this);
            info.Dispose();
        }

        /// <summary>
        /// Appends one INSERT in the users column order name, password, group_id, last_update;
        /// column advances with each part, so an exception reports the column reached, and
        /// errorColumn is 0 on success. A row named bob with a 64-character hash, group at list
        /// position 2 with id 7 and last_update_int "-1" gives INSERT INTO users
        /// values('bob','&lt;hash&gt;',7,-1);. On failure the partly appended text stays in query,
        /// and insertUsers discards it by returning false.
        /// </summary>
        private bool appendQueryForCreateUser(ref StringBuilder query, DataGridViewRow row, out int errorColumn)
        {
            int column = NameColumn;

            try
            {
                query.Append("INSERT INTO users values('");
                query.Append(escapeSql((System.String)row.Cells[NameColumn].Value));
                query.Append("','");

                column++; // PasswordColumn

                // The hidden hash is checked, not the typed text; a new row never given a password
                // has DBNull here, and the cast throws into the catch with the password column.
                if (((System.String)row.Cells[ActPasswordColumn].Value).Length < 3)
                {
                    errorColumn = column;
                    return false;
                }

                query.Append(escapeSql((System.String)row.Cells[ActPasswordColumn].Value));

                column++;   // GroupColumn

                query.Append("',");
                // The combo cell holds the list position as text, and it is turned back into the
                // group_id here.
                query.Append(groupIndexByListOrder(int.Parse(row.Cells[GroupColumn].Value.ToString())));
                query.Append(",");

                column++; // LastUpdateColumn

                // A missing timestamp is reported on the password column because CellEndEdit sets
                // hash and timestamp together when a password is typed.
                if (System.DBNull.Value.Equals(row.Cells[ActLastUpdateColumn].Value))
                {
                    errorColumn = PasswordDisplayColumn;
                    return false;
                }

                // Written without quotes, so it must be numeric text such as -1 or a seconds
                // count.
                query.Append((System.String)row.Cells[ActLastUpdateColumn].Value);
                query.Append(");\n");
            }
            catch (Exception)
            {
                errorColumn = column;
                return false;
            }

            errorColumn = 0;
            return true;
        }

        /// <summary>
        /// dataVersion came from the opened file and passed the SupportedDbVersion check, so the
        /// saved version matches what was read.
        /// </summary>
        private bool insertDbInformation()
        {
            string query = "INSERT INTO db_information values('Version', '" + dataVersion + "');";
            if (execQuery(SaveDBPath, query) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes every group from the combo list with its group_id, name and security level, in
        /// list order, as one multi-statement batch; an empty list sends nothing and counts as
        /// success.
        /// </summary>
        private bool insertGroups()
        {
            StringBuilder query = new StringBuilder(1000);
            DataTable groupList = (DataTable)group_name.DataSource;
            foreach (DataRow row in groupList.Rows)
            {
                query.Append("INSERT INTO user_group values(");
                query.Append(row["index"].ToString());
                query.Append(",'");
                query.Append(escapeSql(row["display"].ToString()));
                query.Append("',");
                query.Append(row["security_level"].ToString());
                query.Append(");\n");
            }
            if (query.Length > 0)
            {
                if (execQuery(SaveDBPath, query.ToString()) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Skips the placeholder row; the first row that fails marks the failing cell, shows a
        /// message and returns false before any user is written. Deleted rows are simply absent
        /// here, which is how deletions reach the saved file.
        /// </summary>
        private bool insertUsers()
        {
            StringBuilder query = new StringBuilder(16000);
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.IsNewRow)
                    continue;

                int column = 0;
                if (this.appendQueryForCreateUser(ref query, row, out column) == false)
                {
                    dataGridView1[column, row.Index].ErrorText = "error";

                    ShowMessage(InvalidRowData);
                    return false;
                }
            }

            if (query.Length > 0)
            {
                if (execQuery(SaveDBPath, query.ToString()) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The steps run in order: attribute check, fresh save.db, tables, inserts, encryption over
        /// securityFile, and only after a successful write the clearing of dirty flags and the
        /// refresh of tmp.db; each failure returns false with the grid still dirty.
        /// </summary>
        private bool save()
        {
            //読み取り専用の場合
            FileAttributes attr = File.GetAttributes(securityFile);
            // A hidden file is refused the same way as a read-only one, before save.db is touched.
            if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly || (attr & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                ShowMessage(SecurityFileIsReadOnly);
                return false;
            }

            //* 一次ファイル初期化
            if (File.Exists(SaveDBPath))
            {
                // CREATE TABLE IF NOT EXISTS would otherwise keep the previous save's rows, and
                // the inserts would then clash on primary keys.
                File.Delete(SaveDBPath);
            }

            //* 保存中ダイアログを表示
            SaveDataForm saveDlg = new SaveDataForm();
            saveDlg.CreateControl();
            saveDlg.CreateGraphics().Dispose();
            // Centres the dialog over the form: a 600-wide form at x 100 and a 200-wide dialog
            // give 100 + 300 - 100 = 300.
            saveDlg.Left = Location.X + Width / 2 - saveDlg.Width / 2;
            saveDlg.Top = Location.Y + Height / 2 - saveDlg.Height / 2;
            saveDlg.Show(this);

            //* テーブル作成
            this.execQuery(SaveDBPath, @"CREATE TABLE IF NOT EXISTS db_information (KEY TEXT PRIMARY KEY, value TEXT);CREATE TABLE IF NOT EXISTS user_group(group_id INTEGER PRIMARY KEY, name TEXT, security_level INTEGER);CREATE TABLE IF NOT EXISTS users(name TEXT PRIMARY KEY NOT NULL, password TEXT, group_id INTEGER NOT NULL REFERENCES user_group,last_update INTEGER);");

            //* SQLiteにデータを書き込み
            if (!insertDbInformation() || !insertGroups() || !insertUsers())
            {
                // The || chain stops at the first failing insert; only insertUsers shows a message
                // of its own.
                saveDlg.Dispose();
                return false;
            }

            //* db.tmp  -> data.bin
            try
            {
                // save.db now holds only what the group list and the grid contain.
                Byte[] data = getFileData(SaveDBPath);

                UserData save = new UserData();
                // The header is reused byte for byte, so the policy settings and any unparsed
                // bytes stay as opened.
                save.header = decryptedData.header;
                save.data = data;

                // A null result from Encrypt makes WriteAllBytes throw, which lands in the catch
                // and is reported as a failed save.
                Byte[] encryptedData = Encrypt(ref save, key);

                File.WriteAllBytes(securityFile, encryptedData);
            }
            catch (Exception)
            {
                saveDlg.Dispose();
                ShowMessage(SaveFailed);
                return false;
            }

            //* viewのdirtyフラグを落とす
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // Every flagged row is reset to clean, so a later close finds nothing unsaved.
                if (!isNullValue(row.Cells[IsDirtyFlagColumn].Value) && (Int32)row.Cells[IsDirtyFlagColumn].Value != _IsNotDirty_)
                {
                    row.Cells[IsDirtyFlagColumn].Value = _IsNotDirty_;
                }
            }
            // The deletions are in the file now.
            someRowDeleted = false;

            if (File.Exists(TmpDBPath))
            {
                File.Delete(TmpDBPath);
            }
            // tmp.db is replaced by the saved database so the close check counts the users
            // actually saved.
            File.Copy(SaveDBPath, TmpDBPath);

            saveDlg.notifyClose();
            return true;
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            // FormClosing disposes the form unless the close is cancelled.
            this.Close();
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            // Nothing is saved before an open, since securityFile, key and header are not set
            // until then.
            if (history == null) return;

            this.save();
        }

        private string sortOrderToString(SortOrder o) 
        {
            if(o == SortOrder.Descending)
            {
                return SortOrderDescending;
            }
            else if (o == SortOrder.Ascending)
            {
                return SortOrderAscending;
            }
            return SortOrderNone;
        }

        /// <summary>
        /// None and any unknown string both map to Ascending; updateCell handles None on its own
        /// before calling this.
        /// </summary>
        private System.ComponentModel.ListSortDirection stringToSortOrder(String o)
        {
            if (o == SortOrderDescending)
            {
                return System.ComponentModel.ListSortDirection.Descending;
            }
            else if (o == SortOrderAscending)
            {
                return System.ComponentModel.ListSortDirection.Ascending;
            }
            return System.ComponentModel.ListSortDirection.Ascending;
        }

        /// <summary>
        /// Maps a grid column to its DataTable column; the delete button column has no data column,
        /// so grid column 3 (group) is table column 2 (group_name).
        /// </summary>
        private int toDataSourceCell(int i)
        {
            return i - 1;
        }

        /// <summary>
        /// Applies one entry from Undo or Redo; a null entry does nothing. The entry's Row and
        /// Column choose among three kinds: the header row carries a sort order, the delete column
        /// carries a saved row dictionary or null, and any other cell carries a value plus a dirty
        /// flag.
        /// </summary>
        private void updateCell(Dictionary<String, Object> data)
        {
            if (data != null)
            {
                if ((int)data["Row"] == HeaderRow && (int)data["Column"] != DeleteButtonColumn)
                {
                    if ((String)data["Value"] == SortOrderNone)
                    {
                        if(dataGridView1.SortedColumn != null)
                        {
                            dataGridView1.Sort(dataGridView1.Columns[NameColumn], System.ComponentModel.ListSortDirection.Ascending);
                            ((DataTable)dataGridView1.DataSource).DefaultView.Sort = null;
                        }
                    }
                    else
                    {
                        System.ComponentModel.ListSortDirection order = stringToSortOrder((String)data["Value"]);
                        dataGridView1.Sort(dataGridView1.Columns[(int)data["Column"]], order);
                    }
                }
                else if ((int)data["Column"] == DeleteButtonColumn)
                {
                    DataTable dataSrc = (DataTable)dataGridView1.DataSource;
                    Dictionary<String, Object> v = (Dictionary<String, Object>)data["Value"];

                    // A null value is the redo of a delete, so the row is removed again; a
                    // dictionary is the undo, so the row is rebuilt from it and inserted at the
                    // index it was deleted from.
                    if (v == null)
                    {
                        // 行の削除
                        // Through the bound item, as CellContentClick deletes; Mono's Rows.RemoveAt
                        // leaves the data row in place.
                        dataSrc.Rows.Remove(((DataRowView)dataGridView1.Rows[(int)data["Row"]].DataBoundItem).Row);
                    }
                    else
                    {
                        // 行の挿入
                        DataRow r = dataSrc.NewRow();
                        r["name"] = v["name"];
                        r["password_disp"] = v["password_disp"];
                        r["group_name"] = v["group_name"];
                        r["last_update"] = v["last_update"];
                        r["password"] = v["password"];
                        r["is_dirty"] = v["is_dirty"];
                        r["last_update_int"] = v["last_update_int"];

                        dataSrc.Rows.InsertAt(r, (int)data["Row"]);
                    }
                }
                else
                {
                    // Undoing the first edit of a row that had no flag yet removes the whole row,
                    // not just the cell's value.
                    if((int)data["IsDirty"] == _IsNew_)
                    {
                        DataTable dataSrc = (DataTable)dataGridView1.DataSource;
                        dataSrc.Rows.RemoveAt((int)data["Row"]);

                        // 新しい行の直前で編集をやめると、新しい行が出現しないことがあるので、その場合は削除しない
                        if (!dataGridView1.Rows[(int)data["Row"]].IsNewRow)
                        {
                            dataGridView1.Rows.RemoveAt((int)data["Row"]);
                        }
                    }
                    else
                    {
                        // Undoで必要なら行を挿入
                        DataTable dataSrc = (DataTable)dataGridView1.DataSource;
                        // Redoing such an edit finds the row gone: with three rows left and Row 3,
                        // 3 <= 3 holds, so an empty row is appended to write into.
                        if(dataSrc.Rows.Count <= (int)data["Row"])
                        {
                            dataSrc.Rows.Add(dataSrc.NewRow());
                        }

                        // Writes the table cell and the grid cell, the grid one as text.
                        dataSrc.Rows[(int)data["Row"]][toDataSourceCell((int)data["Column"])] = data["Value"];
                        dataGridView1[(int)data["Column"], (int)data["Row"]].Value = data["Value"].ToString();
                        // The recorded flag is restored as well, so undoing a loaded row's only
                        // edit makes it clean again.
                        dataGridView1[IsDirtyFlagColumn, (int)data["Row"]].Value = data["IsDirty"];
                    }
                    // ダーティフラグは常時更新
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
                dataGridView1.Refresh();
            }
        }

        private void undoBtn_Click(object sender, EventArgs e)
        {
            if (history == null) return;

            // Undo returns null when there is nothing to undo, which updateCell ignores.
            updateCell(history.Undo());
        }

        private void redoBtn_Click(object sender, EventArgs e)
        {
            if (history == null) return;

            updateCell(history.Redo());
        }

        #region validateCell
        /// <summary>
        /// Checks run in order and stop at the first failure: an empty name on a row whose flag
        /// lacks the edited bit counts as a cancel, then a duplicate among other rows, then any
        /// character outside letters, digits and underscore, so ab_1 passes and a b fails on the
        /// space.
        /// </summary>
        private int validateUserName(object value, int row)
        {
            if (isNullCell(row, IsDirtyFlagColumn) == false && ((Int32)dataGridView1.Rows[row].Cells[IsDirtyFlagColumn].Value & _IsDirty_) != _IsDirty_)
            {
                if (value.ToString() == "")
                {
                    return _NAME_CANCEL_NEW_NAME;
                }
            }

            String editedName = dataGridView1.Rows[row].Cells[NameColumn].EditedFormattedValue.ToString();
            //* 1 名前重複禁止
            foreach (DataGridViewRow r in dataGridView1.Rows)
            {
                // Compares against committed values of other rows; the edited row is excluded by
                // index since its new text is not committed yet.
                if (r.Index != row && !System.DBNull.Value.Equals(r.Cells[NameColumn].Value) && r.Cells[NameColumn].Value != null && r.Cells[NameColumn].Value.ToString().Equals(editedName))
                    return _NAME_ALREADY_EXISTS;
            }

            //* 2 ユーザー名使用文字制限
            // .NET's \d also matches non-ASCII decimal digits, so those are accepted.
            Regex rgx_nameCheck = new Regex("[^a-zA-Z\\d_]");

            Match valid_name = rgx_nameCheck.Match(value.ToString());
            if (valid_name.Success) return _NAME_INVALID;

            return _VALID;
        }

        /// <summary>
        /// With all three header bytes equal to 1 the password needs 8 to 50 characters including a
        /// lowercase letter, an uppercase letter, a digit and one other character, so Abcdef1!
        /// passes and abcdef1! fails. Otherwise it needs at least 3 characters, one not whitespace,
        /// so a b passes and three spaces fail.
        /// </summary>
        private int validatePassword(object value, int row)
        {
            if (isNullCell(row, IsDirtyFlagColumn) == false)
            {
                if (((Int32)dataGridView1.Rows[row].Cells[IsDirtyFlagColumn].Value & _IsDirty_) != _IsDirty_)
                {
                    if (value.ToString() == "")
                    {
                        return _PWD_CANCEL_NEW_PWD;
                    }
                }
            }

            if (value == null || System.DBNull.Value.Equals(value))
            {
                return _PWD_NULL;
            }

            //パスワードポリシー
            if (decryptedData.header.enablePasswordManagement == 1 && decryptedData.header.enablePasswordStrength == 1 && decryptedData.header.isComplexPassword == 1)
            {
                Regex rgx_passCheck = new Regex("^(?=.*[a-z])(?=.*[A-Z])(?=.*\\d)(?=.*[^\\da-zA-Z]).{8,50}$");
                Match valid_password = rgx_passCheck.Match(value.ToString());

                if (!valid_password.Success) return _PWD_NOT_SATISFIED_RULE;
            }
            else
            {
                if (value.ToString().Length < 3)
                {
                    return _PWD_NOT_SATISFIED_RULE;
                }
                Regex rgx_passCheck = new Regex(@"\S");

                Match valid_password = rgx_passCheck.Match(value.ToString());
                if (!valid_password.Success) return _PWD_NOT_SATISFIED_RULE;
            }

            return _VALID;
        }
        #endregion

        /// <summary>
        /// The row's error mark is what CellEndEdit reads to put orgData back and clear the mark.
        /// </summary>
        private void discardEdit(int column, int row)
        {
            dataGridView1.Rows[row].ErrorText = "error";
            dataGridView1.CancelEdit();
        }

        /// <summary>
        /// Yes cancels validation so the editor stays open on the invalid text; any other answer
        /// discards the edit.
        /// </summary>
        private void KeepEditOrDiscard(String msg, DataGridViewCellValidatingEventArgs e)
        {
            ConfirmDialog confirm = new ConfirmDialog(msg);
            if (confirm.ShowDialog(this) == DialogResult.Yes)
            {
                e.Cancel = true;
            }
            else
            {
                discardEdit(e.ColumnIndex, e.RowIndex);
            }
            confirm.Dispose();
        }

        /// <summary>
        /// Runs after validation: a rejected or unchanged edit gets orgData back, while an accepted
        /// one is converted to what the table stores, gets the edited bit, and is recorded with old
        /// and new value and flag.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (history == null) return;

            if (dataGridView1.Rows[e.RowIndex].ErrorText.Equals("error") || isCurrentCellDirty == false)
            {
                dataGridView1[e.ColumnIndex, e.RowIndex].Value = this.orgData;
                dataGridView1.Rows[e.RowIndex].ErrorText = null;
            }
            else
            {
                int isDirty = _IsNotDirty_; //* デフォルト
                // A typed password is hashed into the hidden column and its timestamp set to -1,
                // so save writes -1 and a later open shows "--"; the visible cell keeps the typed
                // text.
                if (e.ColumnIndex == PasswordDisplayColumn)
                {
                    if (this.isNullCell(e.RowIndex, e.ColumnIndex) == false && dataGridView1[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        dataGridView1[ActPasswordColumn, e.RowIndex].Value = getHashPassword(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString());
                        dataGridView1[ActLastUpdateColumn, e.RowIndex].Value = -1;
                    }
                }
                // Mono's combo cell commits the picked group's name; the column's value is its
                // list position.
                else if (e.ColumnIndex == GroupColumn && getGroupIndex(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString()) != null)
                {
                    dataGridView1[e.ColumnIndex, e.RowIndex].Value = getGroupIndex(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString());
                }

                if (this.isNullCell(e.RowIndex, IsDirtyFlagColumn) == false && !isNullValue(dataGridView1[IsDirtyFlagColumn, e.RowIndex].Value))
                {
                    isDirty = (int)dataGridView1[IsDirtyFlagColumn, e.RowIndex].Value;
                }
                // The edited bit is ORed in, so 0 becomes 1 and 1 stays 1.
                dataGridView1[IsDirtyFlagColumn, e.RowIndex].Value = isDirty | _IsDirty_;

                // The undo half carries orgIsDirty, which is _IsNew_ for a row that had no flag,
                // and updateCell removes the row on such an undo.
                history.Add(new Dictionary<String, Object> { { "Row", e.RowIndex }, { "Column", e.ColumnIndex }, { "Value", this.orgData }, { "IsDirty", this.orgIsDirty } },
                            new Dictionary<String, Object> { { "Row", e.RowIndex }, { "Column", e.ColumnIndex }, { "Value", dataGridView1[e.ColumnIndex, e.RowIndex].Value }, { "IsDirty", isDirty | _IsDirty_ } });
            }
            // Reset for the next edit; only CellValidating sets it, and only when the text
            // differs.
            isCurrentCellDirty = false;

            dataGridView1[e.ColumnIndex, e.RowIndex].ErrorText = null;
        }

        /// <summary>
        /// The placeholder row and unchanged text return early, so neither marks the edit dirty nor
        /// runs the checks. A password cancel discards silently, while a name cancel asks like an
        /// invalid name does.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (history == null) return;

            // Mono never sets IsCurrentCellDirty, and formats a group cell as its list position, so
            // the edit is compared with the cell: a group by its list position, the rest as shown.
            if (e.RowIndex == dataGridView1.NewRowIndex || (e.ColumnIndex == GroupColumn ? Equals(getGroupIndex(e.FormattedValue.ToString()), dataGridView1[e.ColumnIndex, e.RowIndex].Value) : Equals(e.FormattedValue, dataGridView1[e.ColumnIndex, e.RowIndex].FormattedValue)))
            {
                return;
            }

            isCurrentCellDirty = true;
            //* 行ヘッダ(最終行) 以外が編集された場合
            if (e.ColumnIndex == PasswordDisplayColumn)
            {
                //* Passwordの場合
                int ret = validatePassword(e.FormattedValue, e.RowIndex);
                switch (ret)
                {
                    case _PWD_CANCEL_NEW_PWD:
                    case _PWD_NOT_CHANGED:
                        discardEdit(e.ColumnIndex, e.RowIndex);
                        break;
                    case _PWD_NULL:
                    case _PWD_NOT_SATISFIED_RULE:
                       KeepEditOrDiscard(PasswordRuleNotSatisfied, e);
                        break;
                    default:
                        break;
                }
            }
            else if (e.ColumnIndex == NameColumn)
            {
                //* Nameの場合
                int ret = validateUserName(e.FormattedValue, e.RowIndex);
                switch (ret)
                {
                    case _NAME_CANCEL_NEW_NAME:
                    case _NAME_INVALID:
                        KeepEditOrDiscard(UserNameInvalid, e);
                        break;
                    case _NAME_ALREADY_EXISTS:
                       // The message names the duplicate taken from the open editor.
                       KeepEditOrDiscard(String.Format(UserNameExisted, dataGridView1.CurrentCell.EditedFormattedValue.ToString()), e);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Captures the undo baseline before anything changes: orgIsDirty from the hidden flag, or
        /// _IsNew_ when there is none, and orgData from the cell.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (history == null) return;

            // Mono keeps a row typed into the placeholder new row as that placeholder and fails
            // when the edit moves on; ending the binding's pending edit first makes it a row.
            if (e.RowIndex == dataGridView1.NewRowIndex)
            {
                dataGridView1.BindingContext[dataGridView1.DataSource].EndCurrentEdit();
            }

            this.orgIsDirty = _IsNew_;
            if (isNullCell(e.RowIndex, IsDirtyFlagColumn) == false)
            {
                this.orgIsDirty = (int)dataGridView1[IsDirtyFlagColumn, e.RowIndex].Value;
            }
            this.orgData = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

            //* 編集対象のデータがない場合は処理しない
            // Mono gives the placeholder new row's cells null rather than DBNull.
            if (isNullCell(e.RowIndex, e.ColumnIndex) || dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == "")
            {
                return;
            }

            //**  パスワードで、パスワード未変更を示す "-" が入っている場合は クリアする
            if (e.ColumnIndex == PasswordDisplayColumn && isNullCell(e.RowIndex, PasswordDisplayColumn) == false && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != "" && ((string)dataGridView1[PasswordDisplayColumn, e.RowIndex].Value == HashValueString))
            {
                // Editing a loaded password starts from an empty editor instead of "-"; left
                // unchanged, validation sees no difference and CellEndEdit puts the "-" back.
                dataGridView1[e.ColumnIndex, e.RowIndex].Value = "";
            }
        }

        /// <summary>
        /// Only header presses outside the delete column act, and they only record a sort step,
        /// with the previous sort, or None when there was none, as its undo. Clicking column 1
        /// twice records Ascending with undo None, then Descending with undo Ascending.
        /// </summary>
        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (history == null) return;

            //* ソート
            if (e.RowIndex == HeaderRow && e.ColumnIndex != DeleteButtonColumn)
            {
                if (dataGridView1.IsCurrentCellInEditMode)
                {
                    // 編集状態を終了させて、再度ヘッダをマウスで押さないと始動しない問題がある
                    // そのため、ソートの前に編集を終了させる必要がある
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    // The edit is committed and ended first so the header press acts at once.
                    dataGridView1.EndEdit();
                }

                int col = e.ColumnIndex;
                Dictionary<String, Object> undo = new Dictionary<String, Object> { { "Row", HeaderRow }, { "Column", col }, { "Value", SortOrderNone } };
                // A click sorts ascending, or descending when this column is already ascending.
                string newOrder = SortOrderAscending;
                if (dataGridView1.SortedColumn != null)
                {
                    string order = this.sortOrderToString(dataGridView1.SortOrder);
                    int lastCol = dataGridView1.SortedColumn.Index;
                    undo = new Dictionary<String, Object> { { "Row", HeaderRow }, { "Column", lastCol }, { "Value", order } };
                    if (lastCol == col && order == SortOrderAscending)
                    {
                        newOrder = SortOrderDescending;
                    }
                }
                history.Add(undo, new Dictionary<String, Object> { { "Row", HeaderRow }, { "Column", col }, { "Value", newOrder } });
                // リフレッシュ
                dataGridView1.Refresh();
            }
        }

        /// <summary>
        /// Passes a press on a column header on to CellMouseDown, the only presses it handles;
        /// Mono raises CellMouseDown for cells alone.
        /// </summary>
        private void dataGridView1_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = dataGridView1.HitTest(e.X, e.Y);
            if (hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                dataGridView1_CellMouseDown(sender, new DataGridViewCellMouseEventArgs(hit.ColumnIndex, HeaderRow, e.X, e.Y, e));
            }
        }

        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (history == null) return;
        }

        private bool isNullValue(object value)
        {
            if (value == null || System.DBNull.Value.Equals(value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deleting needs a Yes; the row is copied into a dictionary keyed like updateCell expects,
        /// removed from the table through its bound DataRow, and recorded with the copy as undo and
        /// null as redo.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (history == null) return;

            // 削除ボタンを押した場合
            if (e.ColumnIndex == DeleteButtonColumn && e.RowIndex >= 0 && !dataGridView1.CurrentRow.IsNewRow)
            {
                ConfirmDialog confirm = new ConfirmDialog(DeleteRowConfirmation);
                if (confirm.ShowDialog(this) == DialogResult.Yes)
                {
                    //** 削除する行データ
                    DataGridViewRow row = dataGridView1.Rows[e.RowIndex];

                    //** undo用辞書
                    Dictionary<String, Object> cells = new Dictionary<String, Object>();
                    cells["name"] = row.Cells[NameColumn].Value.ToString();
                    cells["password_disp"] = row.Cells[PasswordDisplayColumn].Value.ToString();
                    cells["group_name"] = row.Cells[GroupColumn].Value.ToString();
                    // Null or DBNull display fields become empty text and a missing flag becomes
                    // clean, so the rebuilt row has every column set.
                    cells["last_update"] = isNullValue(row.Cells[LastUpdateColumn].Value) ? "" : row.Cells[LastUpdateColumn].Value.ToString();
                    cells["password"] = isNullValue(row.Cells[ActPasswordColumn].Value) ? "" : row.Cells[ActPasswordColumn].Value.ToString();
                    cells["is_dirty"] = isNullValue(row.Cells[IsDirtyFlagColumn].Value) ? _IsNotDirty_ : (int)row.Cells[IsDirtyFlagColumn].Value;
                    cells["last_update_int"] = row.Cells[ActLastUpdateColumn].Value;

                    DataRowView dataRow = row.DataBoundItem as DataRowView;
                    DataTable dataSrc = (DataTable)dataGridView1.DataSource;
                    dataSrc.Rows.Remove(dataRow.Row);
                    someRowDeleted = true;

                    history.Add(new Dictionary<String, Object> { { "Row", e.RowIndex }, { "Column", DeleteButtonColumn }, { "Value", cells } },
                                new Dictionary<String, Object> { { "Row", e.RowIndex }, { "Column", DeleteButtonColumn }, { "Value", null } });
                }
                confirm.Close();
                confirm.Dispose();
            }
        }

        /// <summary>
        /// The password cell shows one star per character unless Show password is checked, the
        /// row's timestamp is empty or -1, and the text is not "-"; so only passwords typed since
        /// the last load show in clear, and "-" always shows as one star.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (history == null) return;

            if (e.ColumnIndex == PasswordDisplayColumn && e.Value != null)
            {
                //* Password表示切り替え
                if (this.showPasswordBtn.Checked == false || ((this.isNullCell(e.RowIndex, ActLastUpdateColumn) == false && double.Parse(dataGridView1[ActLastUpdateColumn, e.RowIndex].Value.ToString()) != -1 ) ||
                                                            ( this.isNullValue(e.Value) == false && e.Value.ToString().Equals(HashValueString))))
                {
                    // The unmasked text is kept in the row's Tag for the editor to show.
                    dataGridView1.Rows[e.RowIndex].Tag = e.Value;
                    e.Value = new string('*', e.Value.ToString().Length);
                }
            }

        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (history == null) return;

            if (dataGridView1.CurrentRow.Tag != null && dataGridView1.CurrentCell.ColumnIndex == PasswordDisplayColumn)
            {
                // The cell displays stars, so the editor is filled with the real text kept in Tag.
                e.Control.Text = dataGridView1.CurrentRow.Tag.ToString();
            }
            // Mono's group editor starts at the first group; it starts at the cell's own.
            else if (dataGridView1.CurrentCell.ColumnIndex == GroupColumn && !isNullValue(dataGridView1.CurrentCell.Value))
            {
                ((ComboBox)e.Control).SelectedValue = dataGridView1.CurrentCell.Value;
            }
        }

        private void showPasswordBtn_Click(object sender, EventArgs e)
        {
            if (history == null) return;

            // Refresh re-runs CellFormatting, which reads the checkbox state.
            dataGridView1.Refresh();
        }

        // フォーム閉じるイベント
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Before any open the form closes without checks.
            if (history == null) return;

            // Changes count as unsaved when a row was deleted or any row has a non-zero flag.
            bool isDirty = someRowDeleted;
            if (isDirty == false)
            { 
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Cells.Count >= IsDirtyFlagColumn && !isNullValue(row.Cells[IsDirtyFlagColumn].Value) && (Int32)row.Cells[IsDirtyFlagColumn].Value != _IsNotDirty_)
                    {
                        isDirty = true;
                        break;
                    }
                }
            }

            if(isDirty == true)
            {
                ConfirmDialog confirm = new ConfirmDialog(CloseWithDirty);
                if(confirm.ShowDialog(this) == DialogResult.Yes)
                {
                    confirm.Close();
                    confirm.Dispose();

                    // A failed save cancels the close so the edits stay; answering No closes
                    // without saving.
                    if (save() == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    confirm.Dispose();
                }
            }

            //* 上位ユーザーチェック
            DataTable result = execQuery(TmpDBPath, @"SELECT COUNT(*) from users WHERE group_id = (SELECT group_id from user_group WHERE security_level = (SELECT MAX(security_level) from user_group))");

            // The count comes from tmp.db, that is the last opened or saved data, not unsaved grid
            // edits; when no user sits in the highest-level group, a Yes cancels the close.
            if (int.Parse(result.Rows[0][0].ToString()) == 0)
            {
                ConfirmDialog confirm = new ConfirmDialog(CloseWithNoHiLevelUser);
                if (confirm.ShowDialog(this) == DialogResult.Yes)
                {
                    confirm.Close();
                    confirm.Dispose();
                    e.Cancel = true;
                    return;
                }
                confirm.Close();
                confirm.Dispose();
            }

            this.Dispose();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.openBtn = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.delRow = new System.Windows.Forms.DataGridViewButtonColumn();
            this.user_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.password_disp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.group_name = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.last_update = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.informationBtn = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.undoBtn = new System.Windows.Forms.Button();
            this.redoBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.showPasswordBtn = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // openBtn
            // 
            resources.ApplyResources(this.openBtn, "openBtn");
            this.openBtn.BackColor = System.Drawing.Color.White;
            this.openBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.openBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.openBtn.Name = "openBtn";
            this.openBtn.UseVisualStyleBackColor = false;
            this.openBtn.Click += new System.EventHandler(this.openBtn_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.DarkGray;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.DimGray;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.delRow,
            this.user_name,
            this.password_disp,
            this.group_name,
            this.last_update});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.EnableHeadersVisualStyles = false;
            this.dataGridView1.GridColor = System.Drawing.SystemColors.ButtonShadow;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.VirtualMode = true;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseDown);
            this.dataGridView1.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseUp);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            // 
            // delRow
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
            this.delRow.DefaultCellStyle = dataGridViewCellStyle4;
            this.delRow.FillWeight = 16F;
            this.delRow.Frozen = true;
            resources.ApplyResources(this.delRow, "delRow");
            this.delRow.Name = "delRow";
            this.delRow.ReadOnly = true;
            this.delRow.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.delRow.Text = "X";
            this.delRow.UseColumnTextForButtonValue = true;
            // 
            // user_name
            // 
            this.user_name.DataPropertyName = "name";
            resources.ApplyResources(this.user_name, "user_name");
            this.user_name.MaxInputLength = 200;
            this.user_name.Name = "user_name";
            // 
            // password_disp
            // 
            this.password_disp.DataPropertyName = "password_disp";
            resources.ApplyResources(this.password_disp, "password_disp");
            this.password_disp.MaxInputLength = 200;
            this.password_disp.Name = "password_disp";
            // 
            // group_name
            // 
            this.group_name.DataPropertyName = "group_name";
            this.group_name.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.group_name, "group_name");
            this.group_name.MaxDropDownItems = 20;
            this.group_name.Name = "group_name";
            this.group_name.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.group_name.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // last_update
            // 
            this.last_update.DataPropertyName = "last_update";
            resources.ApplyResources(this.last_update, "last_update");
            this.last_update.Name = "last_update";
            // 
            // informationBtn
            // 
            resources.ApplyResources(this.informationBtn, "informationBtn");
            this.informationBtn.BackColor = System.Drawing.Color.White;
            this.informationBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.informationBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.informationBtn.Name = "informationBtn";
            this.informationBtn.UseVisualStyleBackColor = false;
            this.informationBtn.Click += new System.EventHandler(this.InformationBtn_Click);
            // 
            // saveBtn
            // 
            resources.ApplyResources(this.saveBtn, "saveBtn");
            this.saveBtn.BackColor = System.Drawing.Color.White;
            this.saveBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.saveBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.UseVisualStyleBackColor = false;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // undoBtn
            // 
            resources.ApplyResources(this.undoBtn, "undoBtn");
            this.undoBtn.BackColor = System.Drawing.Color.White;
            this.undoBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.undoBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.undoBtn.Name = "undoBtn";
            this.undoBtn.UseVisualStyleBackColor = false;
            this.undoBtn.Click += new System.EventHandler(this.undoBtn_Click);
            // 
            // redoBtn
            // 
            resources.ApplyResources(this.redoBtn, "redoBtn");
            this.redoBtn.BackColor = System.Drawing.Color.White;
            this.redoBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.redoBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.redoBtn.Name = "redoBtn";
            this.redoBtn.UseVisualStyleBackColor = false;
            this.redoBtn.Click += new System.EventHandler(this.redoBtn_Click);
            // 
            // closeBtn
            // 
            resources.ApplyResources(this.closeBtn, "closeBtn");
            this.closeBtn.BackColor = System.Drawing.Color.White;
            this.closeBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.closeBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.UseVisualStyleBackColor = false;
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // showPasswordBtn
            // 
            resources.ApplyResources(this.showPasswordBtn, "showPasswordBtn");
            this.showPasswordBtn.BackColor = System.Drawing.Color.White;
            this.showPasswordBtn.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.showPasswordBtn.FlatAppearance.CheckedBackColor = System.Drawing.Color.DarkGray;
            this.showPasswordBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.showPasswordBtn.Name = "showPasswordBtn";
            this.showPasswordBtn.UseVisualStyleBackColor = false;
            this.showPasswordBtn.Click += new System.EventHandler(this.showPasswordBtn_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkGray;
            this.Controls.Add(this.showPasswordBtn);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.redoBtn);
            this.Controls.Add(this.undoBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.informationBtn);
            this.Controls.Add(this.openBtn);
            this.Controls.Add(this.dataGridView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button openBtn;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button informationBtn;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button undoBtn;
        private System.Windows.Forms.Button redoBtn;
        private System.Windows.Forms.Button closeBtn;

        private System.Windows.Forms.CheckBox showPasswordBtn;
        private System.Windows.Forms.DataGridViewTextBoxColumn password;
        private System.Windows.Forms.DataGridViewButtonColumn delRow;
        private System.Windows.Forms.DataGridViewTextBoxColumn user_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn password_disp;
        /// <summary>
        /// Its DataSource, built by initGroupListView, is the only place the group list is kept;
        /// getGroupIndex, groupIndexByListOrder and insertGroups all read it from here.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn group_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn last_update;

    }
}
