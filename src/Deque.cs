/*
 * Deque-style extension methods for lists: isEmpty, front, push_back, push_front, pop_front and
 * pop_back. They are called both as extensions and as Deque.xxx(list).
 */
using System.Collections.Generic;

public static class Deque
{
    public static bool isEmpty<T>(this IList<T> self)
    {
        return self.Count == 0;
    }

    public static T front<T>(this IList<T> self)
    {
        return self[0];
    }

    public static void push_back<T>(this IList<T> self, T item)
    {
        self.Add(item);
    }

    public static void push_front<T>(this IList<T> self, T item)
    {
        self.Insert(0, item);
    }

    public static T pop_front<T>(this IList<T> self)
    {
        var item = self[0];
        self.RemoveAt(0);
        return item;
    }

    public static T pop_back<T>(this IList<T> self)
    {
        var item = self[self.Count - 1];
        self.RemoveAt(self.Count - 1);
        return item;
    }
}
