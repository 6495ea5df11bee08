using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.Http.Description;
using ralmelio.api.Areas.HelpPage.ModelDescriptions;

namespace ralmelio.api.Areas.HelpPage
{
    /// <summary>
    /// Model that represents an API displayed on the help page.
    /// </summary>
    public class HelpPageApiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpPageApiModel"/> class.
        /// </summary>
        public HelpPageApiModel()
        {
            // All collections exist from construction, so views can enumerate them without null
            // checks. UriParameters can only be filled, never replaced.
            UriParameters = new List<ParameterDescription>();
            SampleRequests = new Dictionary<Type, object>();
            SampleResponses = new Dictionary<Type, object>();
            ErrorMessages = new Collection<string>();
        }

        /// <summary>
        /// Gets or sets the <see cref="ApiDescription"/> that describes the API.
        /// </summary>
        public ApiDescription ApiDescription { get; set; }

        /// <summary>
        /// Gets or sets the parameter descriptions.
        /// </summary>
        public IList<ParameterDescription> UriParameters { get; private set; }

        /// <summary>
        /// Gets or sets the sample requests associated with the API.
        /// </summary>
        public IDictionary<Type, object> SampleRequests { get; set; }

        /// <summary>
        /// Gets or sets the sample responses associated with the API.
        /// </summary>
        public IDictionary<Type, object> SampleResponses { get; set; }

        /// <summary>
        /// Gets or sets the error messages associated with this model.
        /// </summary>
        public Collection<string> ErrorMessages { get; set; }
    }
}
