/*
 * A DataGridView bound to a list of DNPData rows, where the user can reorder rows by dragging,
 * flip checkbox-style cells with a single click, and type only 0–255 into the Index column.
 * InitView must run first, because the drag and drop handlers move items in RefList. A left-button
 * mouse move with exactly one selected row starts a drag and records the source row. OnDragEnter
 * allows a move, and OnDragDrop removes the item from RefList and reinserts it at the row under
 * the cursor, so the bound grid shows the new order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SerialCommunication
{
    class DNPDGView : DataGridView
    {
        /// <summary>
        /// Source row index saved when a drag starts, and read by OnDragDrop to pick the item to
        /// move.
        /// </summary>
        int rowIndexFromMouseDown;
        DataGridViewRow rw;
        public BindingList<DNPData> RefList;


        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (SelectedRows.Count > 0)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// With AutoGenerateColumns false, the grid makes no columns from DNPData properties, so
        /// only columns already defined on the grid are shown.
        /// </summary>
        public void InitView(List<DNPData> refList)
        {
            try
            {
                RefList = new BindingList<DNPData>(refList);
                AutoGenerateColumns = false;
                DataSource = RefList;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error init: " + ex.Message);
            }
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);

            System.Drawing.Point p = PointToClient(new System.Drawing.Point(e.X, e.Y));
            int hitRowIndex = HitTest(p.X, p.Y).RowIndex;

            // Dropping on the source row, or off any row where HitTest gives -1, leaves the order
            // unchanged.
            if (hitRowIndex == rowIndexFromMouseDown) return;
            if (hitRowIndex < 0) return;

            if (e.Effect == DragDropEffects.Move)
            {
                // Remove first, then insert at the hit index: dragging B onto row 3 of [A,B,C,D]
                // gives [A,C,D] and then [A,C,D,B].
                var dnpData = RefList[rowIndexFromMouseDown];
                RefList.RemoveAt(rowIndexFromMouseDown);
                RefList.Insert(hitRowIndex, dnpData);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A drag starts on every left-button move while one row is selected, and DoDragDrop
            // does not return until the drop ends.
            if (SelectedRows.Count == 1)
            {
                if (e.Button == MouseButtons.Left)
                {
                    rw = SelectedRows[0];
                    rowIndexFromMouseDown = SelectedRows[0].Index;
                    DoDragDrop(rw, DragDropEffects.Move);
                }
            }
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            try
            {
                // Column 0 and every column from 3 up are treated as booleans and flipped on each
                // click, so a null cell becomes true. Row -1 is the header row.
                if (e.ColumnIndex == 0 || e.ColumnIndex >= 3)
                {
                    if (e.RowIndex != -1)
                    {
                        Rows[e.RowIndex].Cells[e.ColumnIndex].Value =
                        !Convert.ToBoolean(Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                        Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its editing TextBox across cells, so the handlers are detached
            // first. Otherwise a non-Index cell would keep the digit filter, and each edit would
            // attach them again.
            e.Control.KeyPress -= IndexColumn_KeyPress;
            e.Control.Validating -= IndexColumn_Validating;
            if (CurrentCell.ColumnIndex == 2) // the Index column
            {
                var tb = e.Control as TextBox;
                if (tb != null)
                {
                    tb.KeyPress += IndexColumn_KeyPress;
                    tb.Validating += IndexColumn_Validating;
                }
            }
            base.OnEditingControlShowing(e);
        }

        private void IndexColumn_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control keys such as Backspace get through. Marking the key handled
            // drops any other character.
            if (Char.IsControl(e.KeyChar) == false && Char.IsDigit(e.KeyChar) == false)
            {
                e.Handled = true;
            }
        }

        private void IndexColumn_Validating(object sender, CancelEventArgs e)
        {
            var tb = (TextBox)sender;
            int result;
            // Empty text, or pasted text that is not a number, fails TryParse. Text like "300"
            // parses but is out of range. Cancel keeps focus in the cell, and Undo reverts the
            // last edit.
            if (int.TryParse(tb.Text, out result) == false)
            {
                e.Cancel = true;
                MessageBox.Show("Value must be between 0 and 255");
                tb.Undo();
            }
            else
            {
                if (result < 0 || result > 255)
                {
                    e.Cancel = true;
                    MessageBox.Show("Value must be between 0 and 255");
                    tb.Undo();
                }
            }
        }
    }
}
