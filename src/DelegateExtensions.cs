/*
 * Null-safe calls of delegates: an unset Action does nothing and an unset Func gives its default.
 */
using System;

public static class DelegateExtensions
{
    public static void Call(this Action self)
    {
        if (self != null)
        {
            self();
        }
    }

    public static TResult Call<TResult>(this Func<TResult> self)
    {
        return self != null ? self() : default(TResult);
    }
}
