// Stand-in for SQL Server's CHARINDEX, which System.Data.SQLite.Linq emits for StartsWith and SQLite lacks;
// System.Data.SQLite registers it on its own from the loaded assembly.
using System;
using System.Data.SQLite;

namespace HelloRIA.Web
{
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class SQLiteCharIndex : SQLiteFunction
    {
        // The 1-based index of args[0] in args[1], 0 when absent.
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull || args[1] is DBNull)
            {
                return DBNull.Value;
            }
            return args[1].ToString().IndexOf(args[0].ToString(), StringComparison.Ordinal) + 1;
        }
    }
}
