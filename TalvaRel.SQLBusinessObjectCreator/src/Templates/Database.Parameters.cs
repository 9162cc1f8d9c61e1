using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Database
{
    /// <summary>
    /// The parameters of a command.
    /// </summary>
    internal class Parameters : List<SqlParameter>
    {
        public Parameters() { }

        public Parameters(Parameters parameters) : base(parameters) { }

        /// <summary>
        /// Adds a parameter; a null value is sent as DBNull. A user-defined (table) type name is
        /// set where the provider's parameter has a TypeName.
        /// </summary>
        public void Add(string parameterName, object value, string userDefinedType)
        {
            SqlParameter parameter = new SqlParameter(parameterName, value.ToDbValue());
            if (!String.IsNullOrEmpty(userDefinedType))
            {
                var typeName = parameter.GetType().GetProperty("TypeName");
                if (typeName != null)
                    typeName.SetValue(parameter, userDefinedType, null);
            }
            this.Add(parameter);
        }
    }
}
