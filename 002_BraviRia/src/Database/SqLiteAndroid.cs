/*
 * Opens a SQLite connection to localdb.db3 in the app's Personal folder. Each GetConnection call
 * builds a new SQLiteConnection instead of returning a shared one.
 */
using DorraNex.Database;
using SQLite;
using System;
using System.IO;

namespace BraviRia.Database
{
	public class SqLiteAndroid : ISQLite
	{
        public SqLiteAndroid ()
        {
        }

        public SQLiteConnection GetConnection()
        {
            var dbName = "localdb.db3";
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            var connection = new SQLiteConnection(path);
            return connection;

        }

    }
}
