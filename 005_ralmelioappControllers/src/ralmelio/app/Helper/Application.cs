/*
 * Keeps one list of online members in ASP.NET application state under "MembrosOnline", shared by
 * every session of the process. SecurityController adds an entry on sign-in and removes it on
 * sign-out. Every access goes through one lock, and Add removes by user name first, so each name
 * appears at most once.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ralmelio.app;
using ralmelio.app.App_Start;

namespace ralmelio.app.Helper
{
    public static class Application
    {
        /// <summary>
        /// Útil para exibir a relação de membros online do sistema
        /// </summary>
        public static class MembroOnline
        {
            /// <summary>
            /// One lock guards All, Add and Remove. C# locks are reentrant, so Add can call Remove
            /// and All while already holding it.
            /// </summary>
            private static readonly object _sync = new object();

            public static List<Model.MembroOnline> All
            {
                get
                {
                    if (System.Web.HttpContext.Current != null)
                    {
                        lock (_sync)
                        {
                            // The list is created on first access and stored in Application, so
                            // later reads return the same instance.
                            var membros = (List<Model.MembroOnline>)System.Web.HttpContext.Current?.Application["MembrosOnline"] ?? new List<Model.MembroOnline>();

                            if (System.Web.HttpContext.Current.Application["MembrosOnline"] == null)
                                System.Web.HttpContext.Current.Application["MembrosOnline"] = membros;

                            return membros;
                        }
                    }
                    else
                    {
                        // Outside a request there is no application state, so a throwaway empty
                        // list is returned; adds or removes made there are not kept.
                        return new List<Model.MembroOnline>();
                    }
                }
            }

            public static void Add(Model.MembroOnline item)
            {
                lock (_sync)
                {
                    MembroOnline.Remove(item.Usuario);

                    All.Add(item);
                }
            }

            public static void Remove(string usuario)
            {
                lock (_sync)
                {
                    // Both sides are lowered before comparing, so "Ana" and "ANA" count as the
                    // same member.
                    All.RemoveAll(a => a.Usuario.ToLower() == usuario.ToLower());
                }
            }
        }
    }
}
