using System;

namespace ralmelio.data
{
    /// <summary>
    /// Holds literal SQL that is emitted unchanged into the built batch. Blank text is rejected
    /// here, so no empty fragment ever reaches Build.
    /// </summary>
    public class ConstantCommandFragmentGenerator : ICommandFragmentGenerator
    {
        private string _commandFragment;

        public ConstantCommandFragmentGenerator(string commandFragment)
        {
            if (string.IsNullOrWhiteSpace(commandFragment))
                throw new ArgumentNullException("commandFragment");

            this._commandFragment = commandFragment;
        }

        #region ICommandFragmentGenerator Members

        public string GenerateCommandFragment()
        {
            return _commandFragment;
        }

        #endregion ICommandFragmentGenerator Members
    }
}
