// Does the Delphi MIDAS client's part: creates KNmIcrcc, points it at the application server and logs in.
// Usage: mono Example.exe HOST PORT USER PASSWORD
using System;
using KNmIcrccBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmIcrcc kactus = new KNmIcrcc();
            kactus.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // The login data must be an object[] of user and password; KNmIcrcc treats a return of
            // 1 as refused.
            int code = kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            kactus.Dispose();
        }
    }
}
