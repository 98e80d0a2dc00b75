/*
 * A stack that caps its growth: once it holds more than 50 items, the 10 oldest are dropped before
 * the next push.
 */
using System;
using System.Collections;

namespace GartaFen.Media.Html
{
  class StackWithClear : Stack
  {
    private int _maxLength = 50;
    private int _removeCount = 10;

    public void ClearStack()
    {
      while (Count > 0)
      {
        Pop();
      }
    }

    public override void Push(object obj)
    {
      if (Count > _maxLength)
      {
        ArrayList list = new ArrayList(ToArray());
        // ToArray lists the top first, so reversing puts the oldest at index 0 and the removed
        // range is the bottom of the stack.
        list.Reverse();
        list.RemoveRange(0, _removeCount);

        ClearStack();
        foreach (object item in list)
        {
          base.Push(item);
        }
      }
      // Put the item on the stack
      base.Push(obj);
    }
  }
}
