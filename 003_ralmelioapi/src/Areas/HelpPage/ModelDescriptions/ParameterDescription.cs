namespace ralmelio.api.Areas.HelpPage.ModelDescriptions
{
    /// <summary>
    /// A parameter of an action as the help page lists it.
    /// </summary>
    public class ParameterDescription
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public string Documentation { get; set; }
    }
}
