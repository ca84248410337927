// Stand-in for the table behind the project's hidden literals, which is not part of this code.
// It decodes nothing: StringLookup gives a placeholder made only from the method's name and the
// id, and ResourceAccess gives back the index it is asked for.

public static class StringLookup
{
    public static string Get(int id)
    {
        return "Get" + id;
    }

    public static string alp(int id)
    {
        return "alp" + id;
    }
}

public static class ResourceAccess
{
    public static int IntAt(int index)
    {
        return index;
    }

    public static double DoubleAt(int index)
    {
        return index;
    }
}
