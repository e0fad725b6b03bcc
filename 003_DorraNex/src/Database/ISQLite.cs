/*
 * Contract whose single method hands back a SQLiteConnection for database access.
 */
using SQLite;

namespace DorraNex.Database
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }

}
