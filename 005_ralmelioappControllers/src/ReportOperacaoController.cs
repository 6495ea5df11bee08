/*
 * Serves the operations report pages: an index plus one action per report, each returning the
 * partial view of the same name, without a model, to authenticated users.
 */
using System;
using System.Web.Mvc;

namespace ralmelio.app.Controllers {
    [Authorize]
    public class ReportOperacaoController: Controller {
        #region Actions

        #region Page

        public ActionResult Index() {
            return PartialView();
        }

        /// <summary>
        /// The report actions take no parameters, so this controller neither loads nor filters any
        /// report data.
        /// </summary>
        public ActionResult PD000001() {
            return PartialView();
        }

        public ActionResult VR000001() {
            return PartialView();
        }

        public ActionResult VR000002() {
            return PartialView();
        }

        public ActionResult VR000003() {
            return PartialView();
        }

        public ActionResult VR000004() {
            return PartialView();
        }

        public ActionResult VV010103() {
            return PartialView();
        }

        public ActionResult VV010203() {
            return PartialView();
        }

        
        #endregion

        #endregion

    }
}
