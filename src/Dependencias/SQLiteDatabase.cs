/*
 * Opens the app's sqlite-net database; the Dependency attribute lets DependencyService resolve
 * ISQLite to it, and each GetConnection call opens a new connection to the same file.
 */
using System;
using System.IO;
using PELLATRA.Dependencias;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteDatabase))]
namespace PELLATRA.Dependencias
{
    /// <summary>
    /// A sqlite-net database file in the app's data folder.
    /// </summary>
    public class SQLiteDatabase : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            // The Create option makes the data folder if it is missing, so a fresh install can
            // open the file.
            var pasta = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return new SQLiteConnection(Path.Combine(pasta, "PELLATRA.db3"));
        }
    }
}
