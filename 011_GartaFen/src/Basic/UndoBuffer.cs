namespace GartaFen.Basic
{
    /// <summary>
    /// The shape editor's undo history: a chain of buffObj nodes holding at most size entries.
    /// add2Buff drops what was undone after the current entry; Undo steps back, Redo forward.
    /// </summary>
    public class UndoBuffer
    {
        private int _size;
        private int _count;
        private buffObj _first;
        private buffObj _current;   // last done entry; null when everything is undone

        public UndoBuffer(int size)
        {
            _size = size;
        }

        public void add2Buff(object o)
        {
            buffObj b = new buffObj(o);
            if (_current == null)
            {
                _first = b;
                _count = 1;
            }
            else
            {
                _current.Next = b;
                b.Prec = _current;
                _count = 1;
                for (buffObj p = _first; p != b; p = p.Next)
                    _count++;
            }
            _current = b;
            if (_count > _size)
            {
                _first = _first.Next;
                _first.Prec = null;
                _count--;
            }
        }

        public bool unDoable()
        {
            return _current != null;
        }

        public bool unRedoable()
        {
            return _current == null ? _first != null : _current.Next != null;
        }

        public object Undo()
        {
            if (_current == null)
                return null;
            object o = _current.elem;
            _current = _current.Prec;
            return o;
        }

        public object Redo()
        {
            buffObj next = _current == null ? _first : _current.Next;
            if (next == null)
                return null;
            _current = next;
            return next.elem;
        }
    }
}
