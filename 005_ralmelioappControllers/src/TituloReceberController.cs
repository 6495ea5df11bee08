/*
 * Serves the Index, Detail, Add and Edit TituloReceber partial views with no model. The
 * class-level Authorize attribute means every one of them requires an authenticated user.
 */
namespace ralmelio.app.Controllers
{
    using System;
    using System.Web.Mvc;

    using entities = ralmelio.entities;
    using ralmelio.app.Helper;


    [Authorize]
    public class TituloReceberController : System.Web.Mvc.Controller
    {
        #region Titulo Receber

        public ActionResult Index()
        {
            return PartialView();
        }

        public ActionResult Detail()
        {
            return PartialView();
        }

        public ActionResult Add()
        {
            return PartialView();
        }

        public ActionResult Edit()
        {
            return PartialView();
        }


        #endregion
    }
}
