/*
 * Business layer for Impressora records that lists, reads and saves through a
 * ralmelio.data.Impressora built anew on each call with this object's inherited Credentials.
 */
namespace ralmelio.biz
{
    public class Impressora : Base
    {
        private ralmelio.data.Impressora _data;

        public Impressora(ralmelio.data.Impressora data)
        {
            _data = data;
        }

        public Impressora()
          : this(new ralmelio.data.Impressora())
        {
        }

        public System.Collections.Generic.List<ralmelio.entities.Impressora> GetAll()
        {
            // The local named _data hides the field set by the constructor, so an injected data
            // object is not used by these methods; each call gets a fresh one with the current
            // credentials.
            ralmelio.data.Impressora _data = new ralmelio.data.Impressora { Credentials = this.Credentials };
            var items = _data.GetAll();
            return items;
        }

        public ralmelio.entities.Impressora Get(System.Guid id)
        {
            ralmelio.data.Impressora _data = new ralmelio.data.Impressora { Credentials = this.Credentials };
            var item = _data.Get(id);
            return item;
        }

        public ralmelio.entities.Impressora Save(ralmelio.entities.Impressora item)
        {
            ralmelio.data.Impressora _data = new ralmelio.data.Impressora { Credentials = this.Credentials };
            item = _data.Save(item);
            return item;
        }
    }
}
