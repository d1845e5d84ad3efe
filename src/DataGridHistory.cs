using System;
using System.Collections.Generic;

namespace UserManagementTool
{
    /// <summary>
    /// Undo and redo steps of the user grid. Each step pairs the entry that restores the state
    /// before a change with the entry that makes it again, both in the shape MainForm.updateCell
    /// replays.
    /// </summary>
    public class DataGridHistory
    {
        private List<KeyValuePair<Dictionary<String, Object>, Dictionary<String, Object>>> steps = new List<KeyValuePair<Dictionary<String, Object>, Dictionary<String, Object>>>();

        /// <summary>
        /// Number of steps done; steps from here on can be redone.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// A new change drops the steps that were undone.
        /// </summary>
        public void Add(Dictionary<String, Object> undo, Dictionary<String, Object> redo)
        {
            steps.RemoveRange(position, steps.Count - position);
            steps.Add(new KeyValuePair<Dictionary<String, Object>, Dictionary<String, Object>>(undo, redo));
            position = steps.Count;
        }

        public Dictionary<String, Object> Undo()
        {
            if (position == 0)
            {
                return null;
            }
            position--;
            return steps[position].Key;
        }

        public Dictionary<String, Object> Redo()
        {
            if (position == steps.Count)
            {
                return null;
            }
            position++;
            return steps[position - 1].Value;
        }
    }
}
