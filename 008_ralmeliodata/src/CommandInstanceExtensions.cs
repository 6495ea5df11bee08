using System.Collections.Generic;

namespace ralmelio.data
{
    /// <summary>
    /// Chamadas a Command pela instância (this.Command.ExecuteReader ...) seguem para os métodos estáticos de Command.
    /// </summary>
    public static class CommandInstanceExtensions
    {
        /// <summary>
        /// The command instance is ignored, and every overload forwards to the static Command
        /// method with the same arguments. If Command gains instance methods with these signatures,
        /// C# picks those over these extensions.
        /// </summary>
        public static List<Dictionary<string, object>> ExecuteReader(this Command command, string commandText, params object[] parameters)
        {
            return Command.ExecuteReader(commandText, parameters);
        }

        /// <summary>
        /// sortExpression, skip and take are passed through exactly as given.
        /// </summary>
        public static List<Dictionary<string, object>> ExecuteReader(this Command command, string commandText, string sortExpression, int skip, int take, params object[] parameters)
        {
            return Command.ExecuteReader(commandText, sortExpression, skip, take, parameters);
        }

        public static object ExecuteScalar(this Command command, string commandText, params object[] parameters)
        {
            return Command.ExecuteScalar(commandText, parameters);
        }

        public static void ExecuteNonQuery(this Command command, string commandText, params object[] parameters)
        {
            Command.ExecuteNonQuery(commandText, parameters);
        }
    }
}
