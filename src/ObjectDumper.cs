using System.Text;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// Writes an object's public properties for the log, one "name: value" line each.
    /// </summary>
    public static class ObjectDumper
    {
        public static string Dump(object obj)
        {
            StringBuilder dump = new StringBuilder();
            foreach (var property in obj.GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length == 0)
                    dump.Append(property.Name + ": " + property.GetValue(obj, null) + "\r\n");
            }
            return dump.ToString();
        }
    }
}
