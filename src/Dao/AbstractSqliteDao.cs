/*
 * Supplies the SQLite folder and file paths to subclasses, computed once at type load from the
 * executable's location.
 */
using BmsApplication.Config;
using System.IO;
using System.Windows.Forms;

namespace BmsApplication.Dao
{
    public class AbstractSqliteDao
    {
        private static DirectoryInfo executablePath = new DirectoryInfo(Application.ExecutablePath + "..\\..\\");

        public AbstractSqliteDao()
        {
        }

        /// <summary>
        /// Static initializers run in textual order, so executablePath must stay above this line
        /// and DataBaseFile above DataBasePath.
        /// </summary>
        protected static readonly string DbDir = executablePath.FullName + "\\DataBase";
        protected static readonly string DataBaseFile = "\\data.db";
        protected static readonly string DataBasePath = DbDir + DataBaseFile;
    }
}
