/*
 * A fixed-capacity ring that keeps the most recent items: Enqueue writes at the next spare slot
 * and, once full, overwrites the oldest by moving the start index, while Dequeue and ToArray read
 * from the oldest item forward.
 */
namespace Ragtime
{
    public class CircularBuffer<T>
    {
        // Варианты использования
        // Запись последних N записей в лог-файл.

        public CircularBuffer(int size)
        {
            _Size = size;
            _Data = new T[size];
        }

        public int Count => _Count;

        private T[] _Data;
        /// <summary>
        /// _FirstItem indexes the oldest item and _FirstSpare the next write slot; both wrap modulo
        /// _Size and coincide when the buffer is full or empty.
        /// </summary>
        private int _Size, _FirstItem, _FirstSpare, _Count;

        public void Enqueue(T item)
        {
            _Data[_FirstSpare] = item;
            _FirstSpare = Inc(_FirstSpare);
            _Count++;

            // With size 3, a fourth Enqueue overwrites the first item, moves _FirstItem on, and
            // Count stays 3.
            if (_Count > _Size)
            {
                _FirstItem = Inc(_FirstItem);
                _Count = _Size;
            }
        }

        public T Dequeue()
        {
            OperationError.ThrowIf(_Count == 0,
                "9A87AC54F74B", "Buffer is empty");

            var item = _Data[_FirstItem];
            // Clears the slot so the buffer no longer holds a reference to the removed item.
            _Data[_FirstItem] = default!;
            _FirstItem = Inc(_FirstItem);
            _Count--;
            return item;
        }

        public T[] DequeueAll()
        {
            var values = ToArray();
            Clear();
            return values;
        }

        public void Clear()
        {
            for (var i = 0; i < _Size; i++)
                _Data[i] = default!;

            _FirstItem = 0;
            _FirstSpare = 0;
            _Count = 0;
        }

        public T[] ToArray()
        {
            var array = new T[_Count];

            var cursor = _FirstItem;
            for (var i = 0; i < _Count; i++)
            {
                array[i] = _Data[cursor];
                cursor = Inc(cursor);
            }

            return array;
        }

        /// <summary>
        /// Wraps indices, e.g. with size 3, Inc(2) is 0.
        /// </summary>
        private int Inc(int value) { return (value + 1) % _Size; }
    }
}
