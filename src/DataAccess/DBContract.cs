/*
 * Wraps one SQLite connection, obtained through the Xamarin.Forms DependencyService, behind a
 * lazily created single DBContract instance. NewInstance must be called before any instance
 * method, because it opens the connection and creates the Usuario, AmigoDoFacebook and ChaveValor
 * tables. The connection sits in a static field, so every caller shares it. The insert helpers
 * swallow exceptions, so a failed write shows up only as a zero count or a partly written list.
 */
using PELLATRA.Dependencias;
using PELLATRA.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PELLATRA.DataAccess
{
    public class DBContract
    {

        static DBContract dbContract;
        static SQLiteConnection _sqlconnection;

        public static DBContract NewInstance()
        {
            if (dbContract == null)
            {
                dbContract = new DBContract();
                // Runs only when the instance is first built, so the connection is opened and the
                // tables are created once per process.
                Initialize();
            }
            return dbContract;
        }

        static void Initialize()
        {
            _sqlconnection = DependencyService.Get<ISQLite>().GetConnection();

            _sqlconnection.CreateTable<Usuario>();
            _sqlconnection.CreateTable<AmigoDoFacebook>();
            _sqlconnection.CreateTable<ChaveValor>();
        }

        public void ClearDatabase()
        {
            _sqlconnection.DeleteAll<Usuario>();
            _sqlconnection.DeleteAll<AmigoDoFacebook>();
            _sqlconnection.DeleteAll<ChaveValor>();
        }

        public int InserirOuSubstituirModelo<T>(T model)
        {
            try
            {
                // Returns the row count reported by InsertOrReplace; any exception falls through
                // to the 0 below.
                return _sqlconnection.InsertOrReplace(model);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public void InserirOuSubstituirListaModelo(IEnumerable<Object> model)
        {
            try
            {
                // Rows are written one at a time with no transaction, so an exception stops the
                // loop and leaves the earlier rows stored.
                foreach (var m in model)
                {
                    _sqlconnection.InsertOrReplace(m);
                }
            }
            catch (Exception)
            {
            }
        }

        public Usuario BuscarUsuario()
        {
            // Takes the first Usuario row, or null when the table is empty.
            return _sqlconnection.Table<Usuario>().FirstOrDefault();
        }

        public List<AmigoDoFacebook> ListarAmigosUsuario()
        {
            return _sqlconnection.Table<AmigoDoFacebook>().OrderBy(a => a.Nome).ToList();
        }

        public List<AmigoDoFacebook> ListarAmigosUsuario(System.Linq.Expressions.Expression<Func<AmigoDoFacebook, bool>> attribute)
        {
            // The caller's predicate is applied before sorting by Nome, so the result is the
            // matching friends in name order.
            return _sqlconnection.Table<AmigoDoFacebook>().Where(attribute).OrderBy(a => a.Nome).ToList();
        }

        public ChaveValor BuscarValorChave(string chave)
        {
            // Null when no row has this key.
            return _sqlconnection.Table<ChaveValor>().Where(c => c.Chave == chave).FirstOrDefault();
        }

        public void ApagarChaveValor(string chave)
        {
            _sqlconnection.Table<ChaveValor>().Delete(c => c.Chave == chave);
        }
    }
}
