namespace ZALTANIA
{
    /// <summary>
    /// Like the two exceptions below, declares only a parameterless constructor, so callers tell
    /// them apart by type alone.
    /// </summary>
    public class DocumentInstanceException : System.Exception
    {
        public DocumentInstanceException() { }
    }

    public class ValidDocumentException : System.Exception
    {
        public ValidDocumentException() { }
    }

    public class ExcelInstanceException : System.Exception
    {
        public ExcelInstanceException() { }
    }
}
