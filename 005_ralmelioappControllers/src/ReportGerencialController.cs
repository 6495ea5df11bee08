/*
 * Serves the management report page as a partial view, and only to authenticated users.
 */
using System;
using System.Web.Mvc;

namespace ralmelio.app.Controllers {
    [Authorize]
    public class ReportGerencialController: Controller {
        #region Actions

        #region Page

        public ActionResult Index() {
            return PartialView();
        }
        
        #endregion

        #endregion

    }
}
