/// <summary>Two values kept together (as list items and dictionary values).</summary>
public class Pair<T1, T2>
{
    public T1 first;
    public T2 second;

    public Pair(T1 first, T2 second)
    {
        this.first = first;
        this.second = second;
    }
}

/// <summary>
/// Same pattern as Pair with a third value; the fields are public and can be reassigned after
/// construction.
/// </summary>
public class Triplet<T1, T2, T3>
{
    public T1 first;
    public T2 second;
    public T3 third;

    public Triplet(T1 first, T2 second, T3 third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }
}

/// <summary>
/// Holds six values; like Pair and Triplet it doesn't override equality, so two instances with
/// equal values still compare as different objects.
/// </summary>
public class Sextet<T1, T2, T3, T4, T5, T6>
{
    public T1 first;
    public T2 second;
    public T3 third;
    public T4 fourth;
    public T5 fifth;
    public T6 sixth;

    public Sextet(T1 first, T2 second, T3 third, T4 fourth, T5 fifth, T6 sixth)
    {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
        this.fifth = fifth;
        this.sixth = sixth;
    }
}
