/*
 * Reads and writes IBPT records by creating a new data.IBPT for every call and copying the current
 * Credentials onto it. No data object is kept between calls, so a change to Credentials applies
 * from the next call on. Each method forwards its arguments without validation and returns the
 * data layer's result.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz {
    public class IBPT : Base {

        #region Reader Methods

        #region Fill Entity Methods

        public entities.IBPT Get(Guid id) {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            entities.IBPT _item = _data.Get(id);

            return _item;
        }
        #endregion

        #region Fill List Methods

        public List<entities.IBPT> GetAll() {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            List<entities.IBPT> _list = _data.GetAll();

            return _list;
        }

        public List<entities.IBPT> GetAll(string sortExpression, int skip, int take) {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            List<entities.IBPT> _list = _data.GetAll(sortExpression, skip, take);

            return _list;
        }

        public int Count() {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            int _count = _data.Count();

            return _count;
        }
        #endregion

        #endregion

        #region Writer Methods

        /// <summary>
        /// Saved as given, with no null check, preparation or re-read.
        /// </summary>
        public entities.IBPT Save(entities.IBPT item) {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            item = _data.Save(item);

            return item;
        }

        public void Delete(Guid id) {

            data.IBPT _data = new data.IBPT() { Credentials = Credentials };

            _data.Delete(id);
        }
        #endregion

    }
}
