/*
 * Runs the service's stored procedures on the database named by the "PrideTix" connection string
 * in Web.config, with each Hashtable entry passed as a parameter of that name.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace PrideTix
{
    public class DAL
    {
        // Gives back the id that the procedure selects.
        public int execute_sprc_with_return(string procedure, Hashtable parameters)
        {
            return Convert.ToInt32(execute(procedure, parameters));
        }

        public void execute_sprc(string procedure, Hashtable parameters)
        {
            execute(procedure, parameters);
        }

        private object execute(string procedure, Hashtable parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["PrideTix"].ConnectionString))
            using (MySqlCommand command = new MySqlCommand(procedure, connection))
            {
                command.CommandType = CommandType.StoredProcedure;
                foreach (DictionaryEntry parameter in parameters)
                    command.Parameters.AddWithValue((string)parameter.Key, parameter.Value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
