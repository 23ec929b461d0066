internal class ProductDetails
{
    private Guid guid;
    private string code;
    private string name;

    public Guid ProductGuid
    {
        get { return guid; }
        set { guid = value; }
    }

    public string ProductCode
    {
        get { return code; }
        set { code = value; }
    }

    public string ProductTitle
    {
        get { return name; }
        set { name = value; }
    }
}
