/*
 * Business layer for stored files (Arquivo records), sitting over one data-layer Arquivo instance
 * that it either receives or creates. Reads, lists and counts go straight to the data layer. Save
 * first runs Prepare, which normalises a Base64 payload and fills ID, Nome and Url, and only then
 * persists the item. For image content, Prepare uploads the payload to Amazon S3 and Delete later
 * removes that S3 object, both keyed by the record's ID.
 */
using System.Collections.Generic;
using ralmelio.data;
using System;
using System.IO;
using ralmelio.biz.infra;
using MimeTypes;

namespace ralmelio.biz
{
    public class Arquivo : Base
    {
        #region Properies

        private readonly ralmelio.data.Arquivo _data;
        public Arquivo(ralmelio.data.Arquivo data)
        {
            this._data = data;
        }

        public Arquivo()
            : this(new ralmelio.data.Arquivo())
        {
        }
        #endregion

        #region Get
        public ralmelio.entities.Arquivo Get(Guid id)
        {
            var arquivo = _data.Get(id);

            return arquivo;
        }

        #endregion

        #region Select
        public List<ralmelio.entities.Arquivo> GetAll(string chaves, ralmelio.entities.Arquivo filtro)
        {
            var arquivos = _data.GetAll(chaves, null);

            return arquivos;
        }

        public List<ralmelio.entities.Arquivo> GetAll(string chaves, ralmelio.entities.Arquivo filtro, string sortExpression, int skip, int take)
        {
            // The literal "[Nome] asc" is handed to ToDefault together with the caller's
            // sortExpression, so an unsorted request still reaches the data layer with a name
            // ordering.
            var arquivos = _data.GetAll(chaves, null, sortExpression.ToDefault("[Nome] asc"), skip, take);

            return arquivos;
        }

        public int Count(string chaves, ralmelio.entities.Arquivo filtro)
        {
            var count = _data.Count(chaves, null);

            return count;
        }
        #endregion
        public string GetContentBase64(Guid id)
        {
            var content = _data.GetContentBase64(id);

            return content;
        }

        #region Save
        /// <summary>
        /// Does nothing unless Base64 has a value, and then returns the same item unchanged.
        /// Example: Base64 "data:image/png;base64,AAAA" with no TipoConteudo gives TipoConteudo
        /// "image/png" and Base64 "AAAA".
        /// </summary>
        public ralmelio.entities.Arquivo Prepare (ralmelio.entities.Arquivo item)
        {
            if (item.Base64.ToHasValue())
            {
                if (!item.TipoConteudo.ToHasValue())
                {
                    // The text before the first ';' holds the media type, e.g. "data:image/png".
                    // This check is case-sensitive, while the prefix strip below lowercases first.
                    var parts = item.Base64.Split(new[] { ';' });
                    if (parts.Length > 0 && parts[0].StartsWith("data:"))
                        item.TipoConteudo = parts[0].Replace("data:", string.Empty);
                }

                if (item.Base64.ToLower().StartsWith("data:"))
                {
                    var dataParts = item.Base64.Split(new[] { ',' });
                    // Keeps only the text after the first comma. Without a comma, Base64 stays as
                    // it is, prefix included.
                    if (dataParts.Length >1)
                        item.Base64 = dataParts[1];
                }


                // The ID is settled before the name and the URL because both are built from it.
                if (item.ID == Guid.Empty)
                    item.ID = Guid.NewGuid();

                if (!item.Nome.ToHasValue())
                    item.Nome = item.ID.ToString();
                
                // A name without an extension gets one from the MIME map. Example: Nome equal to
                // the ID and TipoConteudo "image/png" gives the ID followed by MimeTypeMap's
                // extension for image/png.
                var extension = Path.GetExtension(item.Nome);
                 if (!extension.ToHasValue() && item.TipoConteudo.ToHasValue())
                 {
                     extension = MimeTypeMap.GetExtension(item.TipoConteudo);
                     item.Nome = item.Nome + extension;
                 }                


                // Image types are uploaded under the ID with the fixed "jpeg" argument, and Url
                // holds what SaveFile returns. Every other type gets a relative download route
                // built from the ID.
                if (item.TipoConteudo.ToHasValue() && item.TipoConteudo.ToLower().StartsWith("image/"))
                {
                     item.Url = AmazonS3.SaveFile(item.Base64, item.ID.ToString(), "jpeg");
                }
                else
                { 
                    item.Url = string.Format("/arquivo/download/{0}", item.ID);
                }
            }

            return item;
        }

        public ralmelio.entities.Arquivo Save(ralmelio.entities.Arquivo item)
        {
            item = Prepare(item);

            item = _data.Save(item);

            return item;
        }
        #endregion

        #region Delete
        /// <summary>
        /// The record is read before it is deleted because its TipoConteudo decides whether the S3
        /// object keyed by the same ID is removed too.
        /// </summary>
        public void Delete(Guid id)
        {
            var arquivo = _data.Get(id);

            _data.Delete(id);

            if (arquivo.TipoConteudo.ToLower().StartsWith("image/"))
                AmazonS3.DeleteFile(id.ToString());
        }
        #endregion

    }
}
