namespace GpsToolsNET
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Doubly linked list of reference-counted gtObject items, indexed from 1, with a cursor
	/// (m_current) that most lookups move as a side effect.
	/// </summary>
	internal class gtLinkedList:gtObject
	{
		//Data members.
		private gt_node m_first;
		private gt_node m_last;
		private gt_node m_current;
		private int m_count;

		//Processes
		///<summary>Closes the linked list and cleans up all alocated memory authorized for it. The method not only delete the list of
		///nodes containg the object but also deletes the objects themselves except for the pointer shared ones which are noted decrementing
		///their reference counters.</summary>
		public override void Close ()
		{
			gt_node node = m_first;

			if (node != null)
			{
				do
				{
					gt_node tmp;

					tmp = node.next;

					// Each node holds one reference taken by Insert; the object is destroyed only
					// when that was the last reference.
					if (node.@object != null)
					{
						// Reading next before destroying the node keeps the walk going after the
						// node is gone.
						if (node.@object.ReleaseObject() == 0)
                        	node.@object.__dtor();
						node.@object = null;
					}

					node.__dtor();
					node = tmp;
				}
				while (node != null);
			}

			// Resetting every field leaves the list empty and reusable after Close.
			m_first = null;
			m_last = null;
			m_current = null;
			m_count = 0;
		}

		///<summary>Clears the linked list and cleans up all alocated memory authorized for it. The method not only delete the list of
		///nodes containg the object but also deletes the objects themselves except for the pointer shared ones which are noted decrementing
		///their reference counters.</summary>
		public void Clear ()
		{
			gt_node node = m_first;

			if (node != null)
			{
				do
				{
					gt_node tmp;

					if (node.@object != null)
					{
						if (node.@object.ReleaseObject() == 0)
                         	node.@object.__dtor();
						node.@object = null;
					}

					tmp = node;
					node = node.next;
					tmp.__dtor();
				}
				while (node != null);
			}

			m_first = null;
			m_last = null;
			m_current = null;
			m_count = 0;
		}

		///<summary>This method calls Close() of every member contained in the linked list.</summary>
		public void CloseItems ()
		{
			gt_node node = m_first;

			if (node != null)
			{
				do
				{
					// Every node is assumed to hold an object here; this walk has no null check.
					node.@object.Close();
					node = node.next;
				}
				while (node != null);
			}
		}

		///<summary>Use this method to remove an element from the list. The object's reference counter is decremented.</summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Remove (gtObject obj)
		{
			if (obj != null)
				return Remove(obj.GetHandle());

			return false;
		}

		///<summary>Use this method to remove an element from the list. The object's reference counter is decremented.</summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Remove (int handle)
		{
			// This lookup also moves the cursor, which is reset to the head below anyway.
			gt_node node = m_get_node_by_handle(handle);

			if (node != null)
			{
				gt_node prev, next;

				next = node.next;
				prev = node.prev;

				// Fix the pointers surounding the 'node' node

				if (next != null)
					next.prev = prev;
				else
				{
					if (prev != null)
					{
						m_last = prev;
						prev.next = null;
					}
					else
					{
						m_first = null;
						m_last = null;
					}
				}

				// With one node left, both neighbours are null and the head and tail were already
				// cleared above.
				if (next != null || prev != null)
				{
					if (prev != null)
						prev.next = next;
					else
					{
						m_first = next;
						next.prev = null;
					}
				}

				// Delete the node
				if (node.@object != null)
				{
					if (node.@object.ReleaseObject() == 0)
                    	node.@object.__dtor();
					node.@object = null;
				}

				node.__dtor();

				m_count--;
				// The cursor is put back to the head because it may have pointed at the removed
				// node.
				m_current = m_first;

				return true;
			}

			return false;
		}

		///<summary>Inserts an element at the end of the list.</summary>
		public void Insert (gtObject __unnamed000)
		{
			Insert(__unnamed000, -1, false);
		}

		///<summary>Inserts an element in a specific position in the list.</summary>
		public void Insert (gtObject __unnamed000, int index)
		{
			Insert(__unnamed000, index, false);
		}

		///<summary><para>Inserts an element on the list. The second argument could be either a index or a
		///priority depending on the value of the third argument. If the list is to be sorted, on the third
		///argument must be true (non zero) and the second argument must be an integer containing the priority
		///which the element shall have in order to position ourselves correctly in the list.</para>
		///<para>If the third element is false (zero) then the second argument must be the index where we wish
		///to place the element or -1 to insert it at the end of the list.</para></summary>
		public void Insert (gtObject __unnamed000, int priority, [MarshalAs(UnmanagedType.U1)] bool use_priority)
		{
			if (__unnamed000 != null)
			{
				gt_node item = new gt_node();

				__unnamed000.AddReference();
				item.@object = __unnamed000;
				item.next = null;
				// Priority is stored only for sorted insertion, so plain inserts hold zero and
				// sort ahead of any positive priority.
				item.priority = (use_priority==true) ? priority:0;

				int pos;

				if (use_priority)
				{
					// Finds the first 1-based position whose priority is strictly greater, so
					// equal priorities keep insertion order; for priorities 1,3,3 a new 3 lands at
					// position 4, the end.
					pos = 1;

					while (pos <= m_count)
					{
						gt_node node;

						node = m_get_node_by_index(pos);

						if (priority < node.priority)
							break;

						pos++;
					}
				}
				else
					pos = priority;

				if (m_first == null)
				{
					m_first = item;
					m_last = item;
					item.prev = null;
				}
				else
				{
					// A position below zero or beyond Count appends; for example -1 or Count+1
					// both go to the tail.
					if (pos >= 0 && pos <= m_count)
					{
						gt_node node;

						switch (pos)
						{
							// Positions 0 and 1 both mean the head, because indexes start at 1.
							case 0:
							case 1:
								m_first.prev = item;
								item.next = m_first;
								item.prev = null;
								m_first = item;
								break;

							default:
								// This lookup moves the cursor, but it is set to the new item at
								// the end.
								node = m_get_node_by_index(pos);
								item.prev = node.prev;
								node.prev.next = item;
								item.next = node;
								node.prev = item;
								break;
						}
					}
					else
					{
						m_last.next = item;
						item.prev = m_last;
						m_last = item;
					}
				}

				// The cursor is left on the inserted item.
				m_count++;

				m_current = item;
			}
		}

		///<summary>Gets an element from the list. The element is specified by its handle.</summary>
		public gtObject GetByHandle (int handle)
		{
			// The returned object carries an extra reference that the caller must release.
			gtObject obj = null;
			gt_node node = m_get_node_by_handle(handle);

			if (node != null)
			{
				obj = node.@object;

				if (obj != null)
					obj.AddReference();
			}

			return obj;
		}

		///<summary>Gets an element from the list. The element is specified by its index.</summary>
		public gtObject GetByIndex (int index)
		{
			gtObject obj = null;
			gt_node node = m_get_node_by_index(index);

			if (node != null)
			{
				obj = node.@object;

				if (obj != null)
					obj.AddReference();
			}

			return obj;
		}

		///<summary>Returns the handle portion of a gtObject.</summary>
		public int GetHandleByIndex (int index)
		{
			// Returns 0 when the index is out of range, so 0 cannot also be a valid handle.
			gt_node node = m_first;
			int pos = 1;

			while (node != null)
			{
				if (pos == index)
					return node.@object.GetHandle();
				pos++;
				node = node.next;
			}

			return 0;
		}

		///<summary>Returns the index of an element.</summary>
		public int GetIndexByHandle (int handle)
		{
			gt_node node;
			// Indexes start at 1, so 0 means not found.
			int index = 1;

			node = m_first;

			while (node != null)
			{
				if (node.@object.GetHandle() == handle)
					return index;
				node = node.next;
				index++;
			}

			return 0;
		}

		///<summary>Returns the first element in the list.</summary>
		public gtObject First()
		{
			m_current = m_first;
			return Current();
		}

		///<summary>Returns the next element after the current one.</summary>
		public gtObject Next()
		{
			if (m_current != null)
				m_current = m_current.next;
			
			return Current();
		}

		///<summary>Returns the element previous to the current one</summary>
		public gtObject Prev()
		{
			if (m_current != null)
				m_current = m_current.prev;
			
			return Current();
		}

		///<summary>Returns the last object in the list.</summary>
		public gtObject Last()
		{
			m_current = m_last;
			return Current();
		}

		///<summary>Returns the current element.</summary>
		public gtObject Current()
		{
			gtObject obj = null;

			if (m_current != null)
			{
				obj = m_current.@object;

				if (obj != null)
					obj.AddReference();
			}

			return obj;
		}

		///<summary>Returns the number of elements in the list.</summary>
		public int Count()
		{
			return m_count;
		}

		///<summary>Returns the same result as Count().</summary>
		public int GetLength()
		{
			return m_count;
		}

		///<summary>Returns true if the object indicated by we handle is in the list.</summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Exists (int handle)
		{
			// Searching by handle moves the cursor to the found node, or to null when none
			// matches.
			return ((m_get_node_by_handle(handle) == null) ? false:true);
		}

		///<summary>Returns true if the object indicated by the pointer is in the list.</summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Exists (gtObject obj)
		{
			if (obj == null)
				return false;

			return ((m_get_node_by_handle(obj.GetHandle()) == null) ? false:true);
		}

		///<summary>Performs an insertion sort on the list in ascending order, comparing the elements with
		///the gtICompare.Compare method of the supplied object.</summary>
		public void InsertionSort(gtICompare func)
		{
			InsertionSort(func, false);
		}

		///<summary>Same as InertSort( gtICompare func) but this one sorts in descending order instead of ascending</summary>
		public void InsertionSort (gtICompare func, [MarshalAs(UnmanagedType.U1)] bool desc)
		{
			if (m_count > 1)
			{
				// Swaps objects rather than nodes, so handles move with their objects and node
				// links stay unchanged.
				gt_node node = m_first.next;

				if (node != null)
				{
					gt_node node1;
					do
					{
						node1 = node.prev;

						gt_node node2 = node;

						if (node1 != null)
						{
							do
							{
								// Each new item is bubbled back through every earlier node, with
								// no early stop, so the cost is quadratic even for sorted input.
								int ret =  func.Compare(node1.@object, node2.@object);

								if (desc == false)
								{
									if  (ret > 0)
									{
										gtObject tmp = node2.@object;
										node2.@object = node1.@object;
										node1.@object = tmp;
									}
								}
								else
								{
									if (ret < 0)
									{
										gtObject tmp = node2.@object;
										node2.@object = node1.@object;
										node1.@object = tmp;
									}
								}

								node2 = node1;
								node1 = node1.prev;
							}
							while (node1 != null);
						}

						node = node.next;
					}
					while (node != null);
				}
			}
		}

		///<summary>Returns the first object in the list for which gtICompare.Compare, called with the object and the
		///target, returns zero. The found object becomes the current one and its reference counter is incremented.</summary>
		///<returns>A pointer to the object if it's found or null otherwise</returns>
		public gtObject FindObject(gtICompare compare, gtObject target)
		{
			gtObject obj = null;

			if (compare != null && target != null)
			{
				gt_node node;

				node = m_first;

				if (node != null)
				{
					do 
					{
						obj = node.@object;
						if (compare.Compare(obj, target) == 0)
							break;
						node = node.next;
						obj = null;
					}
					while (node != null);
				}

				// On a miss the cursor becomes null, so a following Next or Prev returns null.
				m_current = node;
				if (obj != null)
					obj.AddReference();
			}

			return obj;
		}

		///<summary>Same as FondObject except that this one returnes true or false instead of a pointer to the object.</summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool EqualObject(gtICompare compare, gtObject target)
		{
			gtObject obj = FindObject(compare, target);
			bool exists = (obj != null);

			if (obj != null)
			{
				// Drops the reference FindObject added so the count is unchanged overall.
				if (obj.ReleaseObject() == 0)
                	obj.__dtor();
			}

			return exists;
		}

		//Private methods.
		private gt_node m_get_node_by_handle (int handle)
		{
			gt_node node = m_first;

			if (node != null)
			{
				// Every node is assumed to hold an object; a node with a null object would throw
				// here.
				while (node.@object.GetHandle() != handle)
				{
					node = node.next;
					if (node == null)
						break;
				}
			}

			m_current = node;

			return node;
		}

		private gt_node m_get_node_by_index (int index)
		{
			gt_node node = m_first;

			int index1 = 1;
			if (node != null)
			{
				// Index 0 or a negative index never matches, so the walk runs off the end and
				// returns null.
				while (index != index1)
				{
					index1++;
					node = node.next;
					if (node == null)
						break;
				}
			}

			m_current = node;

			return node;
		}

		//Destructor
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
