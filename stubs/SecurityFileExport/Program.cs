// Stand-in for the instrument that exports security files: it writes a file as
// UserManagementTool reads it, a 128-byte header and a SQLite database, hashed and encrypted
// with the project's Crypt. It is not the instrument's own exporter.
using System;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace SecurityFileExport
{
    static class Program
    {
        private const string PasswordRulesSwitch = "--password-rules";

        static int Main(string[] args)
        {
            if (args.Length < 2 || (args.Length == 3 && args[2] != PasswordRulesSwitch) || args.Length > 3)
            {
                Console.Error.WriteLine("usage: SecurityFileExport <output file> <key> [" + PasswordRulesSwitch + "]");
                return 2;
            }
            byte rules = (byte)(args.Length == 3 ? 1 : 0);

            string dbPath = Path.GetTempFileName();
            File.Delete(dbPath);
            writeDatabase(dbPath);
            byte[] database = File.ReadAllBytes(dbPath);
            File.Delete(dbPath);

            // Header: signature, hash, download level, password management, strength check,
            // 2 reserved, minimum length, complexity; the rest of the 128 bytes is reserved.
            byte[] data = new byte[128 + database.Length];
            BitConverter.GetBytes(0xF1C8E430U).CopyTo(data, 0);
            BitConverter.GetBytes(2U).CopyTo(data, 36);
            data[40] = rules;
            data[41] = rules;
            BitConverter.GetBytes((UInt16)8).CopyTo(data, 44);
            BitConverter.GetBytes((UInt16)rules).CopyTo(data, 46);
            database.CopyTo(data, 128);

            Crypt.Crypt crypt = new Crypt.Crypt();
            crypt.UpdateHashCode(data, args[1]);
            int size = crypt.Encrypt(data, args[1]);
            byte[] encrypted = new byte[size];
            crypt.Get(encrypted, size);
            File.WriteAllBytes(args[0], encrypted);
            return 0;
        }

        private static void writeDatabase(string dbPath)
        {
            string[,] groups = { { "Operator", "1" }, { "Supervisor", "2" }, { "Administrator", "3" } };
            string[,] users = { { "operator1", "Operator1!" }, { "supervisor1", "Supervisor1!" }, { "admin1", "Admin1!" } };
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

            using (SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                execute(connection, "CREATE TABLE db_information (KEY TEXT PRIMARY KEY, value TEXT);CREATE TABLE user_group(group_id INTEGER PRIMARY KEY, name TEXT, security_level INTEGER);CREATE TABLE users(name TEXT PRIMARY KEY NOT NULL, password TEXT, group_id INTEGER NOT NULL REFERENCES user_group,last_update INTEGER);");
                execute(connection, "INSERT INTO db_information values(?, ?)", "Version", "1.0.2");
                for (int i = 0; i < groups.GetLength(0); i++)
                {
                    execute(connection, "INSERT INTO user_group values(?, ?, ?)", i + 1, groups[i, 0], int.Parse(groups[i, 1]));
                    execute(connection, "INSERT INTO users values(?, ?, ?, ?)", users[i, 0], hash(users[i, 1]), i + 1, now);
                }
            }
        }

        private static void execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                foreach (object value in values)
                {
                    command.Parameters.Add(new SqliteParameter { Value = value });
                }
                command.ExecuteNonQuery();
            }
        }

        private static string hash(string password)
        {
            byte[] hash = new byte[64];
            new Crypt.Crypt().GetHash(hash, password, 64);
            return Encoding.ASCII.GetString(hash);
        }
    }
}
