/*
 * Business wrapper for the configuration record. Parametro uses the same data-layer Config
 * instance, so both share it. Get adds a cover-image URL taken from Amazon S3, and Save passes the
 * item straight to the data layer.
 */
using ralmelio.data;
using ralmelio.entities;
using ralmelio.biz.infra;

namespace ralmelio.biz
{
    public class Config : Base
    {
        private ralmelio.data.Config _data;

        public Config(ralmelio.data.Config data)
        {
            _data = data;
            Parametro =  new ralmelio.biz.Parametro(_data);
        }

        public Config()
            : this(new ralmelio.data.Config())
        {
        }

        public ralmelio.entities.Config Get ()
        {
            var retorno = _data.Get();
            // UrlCapa is filled on every read from S3 for the "capa" key with "jpeg", so it does
            // not depend on the stored record.
            retorno.UrlCapa = AmazonS3.GetUrl("capa", "jpeg");

            return retorno;
        }

        public ralmelio.entities.Config Save(ralmelio.entities.Config item)
        {
            item = _data.Save(item);

            return item;
        }

        public virtual ralmelio.biz.Parametro Parametro
        {
            get; set;
        }
    }
}
