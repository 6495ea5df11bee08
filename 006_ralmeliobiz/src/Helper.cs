/*
 * Shifts weekend due dates to Monday, and validates XML markup against an XSD. Schema errors are
 * collected during validation and then raised together as one exception.
 */
using ClosedXML.Excel;
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Web.UI;
using System.Xml.Serialization;

using data = ralmelio.data;

namespace ralmelio.biz
{
    public static class Helper
    {
        public static class Financeiro
        {
            /// <summary>
            /// Only weekends move. A Saturday due date becomes the Monday two days later and a
            /// Sunday becomes the next day; weekdays come back unchanged.
            /// </summary>
            public static DateTime GetVencimentoUtil(DateTime vencimentoOriginal)
            {
                if (vencimentoOriginal.DayOfWeek == DayOfWeek.Sunday)
                    return vencimentoOriginal.AddDays(1);
                else if (vencimentoOriginal.DayOfWeek == DayOfWeek.Saturday)
                    return vencimentoOriginal.AddDays(2);
                else
                    return vencimentoOriginal;
            }
        }


        public class Xml
        {


            public void Validar(String xmlMarkup, String schemaUri)
            {
                var xd = new System.Xml.XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities.
                xd.XmlResolver = null;
                xd.LoadXml(xmlMarkup);
                // The schema at schemaUri is added and compiled only when no schema already in the
                // set has a target namespace equal to the root element's name.
                var isvalido = xd.Schemas.Schemas().Cast<System.Xml.Schema.XmlSchema>().Any(a => a.TargetNamespace.Equals(xd.DocumentElement.Name));

                if (!isvalido)
                {
                    xd.Schemas.Add(null, schemaUri);
                    xd.Schemas.Compile();
                }
                // Problems go to the handler instead of being thrown, so every message is gathered
                // before the single exception below.
                xd.Validate(ValidationEventHandler);

                if (_message.Count > 0)
                    throw new Exception(_message.Join("\r\n"));
            }

            private void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
            {
                _message.Add(args.Message);
            }

            List<String> _message = new List<string>();
        }
    }

}
