namespace LanriTec
{
    // Reads and writes one field of a Sage Data Objects record (a post's Header or one of its
    // Items) through the record's Fields.
    public class SDOHelper
    {
        public static dynamic Read(object record, string fieldName)
        {
            dynamic fields = ((dynamic)record).Fields;
            return fields.Item(fieldName).Value;
        }

        public static void Write(object record, string fieldName, object value)
        {
            dynamic fields = ((dynamic)record).Fields;
            fields.Item(fieldName).Value = value;
        }
    }
}
