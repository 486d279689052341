/*
 * Event handlers for a Windows Forms form that reorder the selected rows of two file lists, open
 * the feedback and about dialogs, pop up the title menu, and check four licence flags before
 * allowing some conversion options. Each reorder handler first checks that the move is possible.
 * It then suspends painting, removes each selected item and reinserts it at a new index, resumes
 * painting and gives the list focus back. The option handlers share the fields
 * _is_register_code_valid, _is_machine_code_valid, _is_product_type_valid and
 * _is_license_type_valid, and all four must be true for the chosen radio button to stay checked.
 */
namespace PDFConverter
{
    using System.Management;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System;
    using System.Security.Cryptography;


    public partial class PDFConverter : Form
    {

        /// <summary>
        /// 将添加到列表的文件往下移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itopdf_down_label_Click(object sender, EventArgs e)
        {
            // Does nothing when nothing is selected or when the last selected row is already the
            // last row, so there is no room to move down.
            if (itopdf_file_list_view.SelectedItems.Count > 0
                //&& 排除掉在最下面的按钮
                && itopdf_file_list_view.SelectedItems[itopdf_file_list_view.SelectedItems.Count - 1].Index < itopdf_file_list_view.Items.Count - 1)
            {
                // Suspends repainting so the remove and insert pairs show as one change; EndUpdate
                // below must run to resume drawing.
                itopdf_file_list_view.BeginUpdate();
                // Read once before the loop so every item gets the same offset. With rows A B C D
                // E and B, C selected, if B then C is visited, B goes from 1 to 3 (A C D B E) and
                // C from 1 to 3 (A D B C E), so the run moves down one.
                int selected_count = itopdf_file_list_view.SelectedItems.Count;
                foreach (ListViewItem SelectedItem in itopdf_file_list_view.SelectedItems)
                {
                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    // The item is taken out before reinsertion because a ListViewItem cannot sit
                    // in a list twice, and its removal shifts the later rows up one.
                    itopdf_file_list_view.Items.RemoveAt(temp);
                    itopdf_file_list_view.Items.Insert(temp + selected_count, current_Item);
                }
                itopdf_file_list_view.EndUpdate();
            }
            // 将焦点设置在itopdf_file_list_view
            itopdf_file_list_view.Focus();
        }
        /// <summary>
        /// 将添加到列表的文件往末尾移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void itopdf_bottom_label_Click(object sender, EventArgs e)
        {
            // Same guard as the move-down handler, so nothing moves when the last selected row is
            // already at the bottom, even if earlier selected rows are not.
            if (itopdf_file_list_view.SelectedItems.Count > 0
            //&& 排除掉在最下面的按钮
            && itopdf_file_list_view.SelectedItems[itopdf_file_list_view.SelectedItems.Count - 1].Index < itopdf_file_list_view.Items.Count - 1)
            {
                itopdf_file_list_view.BeginUpdate();
                int selected_count = itopdf_file_list_view.SelectedItems.Count;
                foreach (ListViewItem SelectedItem in itopdf_file_list_view.SelectedItems)
                {
                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    itopdf_file_list_view.Items.RemoveAt(temp);
                    // After RemoveAt, Items.Count is one less, so inserting at Items.Count
                    // appends. With A B C D E and B, C selected, this gives A C D E B and then A D
                    // E B C, which keeps the selection's order.
                    itopdf_file_list_view.Items.Insert(itopdf_file_list_view.Items.Count, current_Item);
                }
                itopdf_file_list_view.EndUpdate();
            }
            itopdf_file_list_view.Focus();
        }

        /// <summary>
        /// Moves the selected PDFs to the top, and does nothing when the first selected row is
        /// already row 0. Each item is inserted at 0 in turn, so with A B C D and C, D selected
        /// this gives C A B D and then D C A B.
        /// </summary>
        private void pdfmerge_top_label_Click(object sender, EventArgs e)
        {
            if (pdfmerge_files_list_view.SelectedItems.Count > 0
                && pdfmerge_files_list_view.SelectedItems[0].Index != 0)
            {
                pdfmerge_files_list_view.BeginUpdate();
                foreach (ListViewItem SelectedItem in pdfmerge_files_list_view.SelectedItems)
                {
                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    pdfmerge_files_list_view.Items.RemoveAt(temp);
                    pdfmerge_files_list_view.Items.Insert(0, current_Item);
                }
                pdfmerge_files_list_view.EndUpdate();
            }
            // 将焦点设置在pdfmerge_files_list_view
            pdfmerge_files_list_view.Focus();
        }


        /// <summary>
        /// 将添加到列表的PDF往上移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pdfmerge_up_label_Click(object sender, EventArgs e)
        {
            // Does nothing when the first selected row is already at the top.
            if (pdfmerge_files_list_view.SelectedItems.Count > 0
                && pdfmerge_files_list_view.SelectedItems[0].Index != 0)
            {
                pdfmerge_files_list_view.BeginUpdate();
                foreach (ListViewItem SelectedItem in pdfmerge_files_list_view.SelectedItems)
                {
                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    pdfmerge_files_list_view.Items.RemoveAt(temp);
                    // Steps the item one place up. With A B C D and B, C selected, B goes to 0 (B
                    // A C D) and then C goes to 1 (B C A D).
                    pdfmerge_files_list_view.Items.Insert(temp - 1, current_Item);
                }
                pdfmerge_files_list_view.EndUpdate();
            }
            // 将焦点设置在pdfmerge_files_list_view
            pdfmerge_files_list_view.Focus();
        }
        /// <summary>
        /// 将添加到列表的PDF往下移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pdfmerge_down_label_Click(object sender, EventArgs e)
        {
            // Mirrors the itopdf move-down handler, using the pdfmerge list and the same offset of
            // selected_count per item.
            if (pdfmerge_files_list_view.SelectedItems.Count > 0
                && pdfmerge_files_list_view.SelectedItems[pdfmerge_files_list_view.SelectedItems.Count - 1].Index < pdfmerge_files_list_view.Items.Count - 1)
            {
                pdfmerge_files_list_view.BeginUpdate();
                int selected_count = pdfmerge_files_list_view.SelectedItems.Count;


                foreach (ListViewItem SelectedItem in pdfmerge_files_list_view.SelectedItems)
                {

                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    pdfmerge_files_list_view.Items.RemoveAt(temp);
                    pdfmerge_files_list_view.Items.Insert(temp + selected_count, current_Item);
                }
                pdfmerge_files_list_view.EndUpdate();
            }
            // 将焦点设置在pdfmerge_files_list_view
            pdfmerge_files_list_view.Focus();
        }
        /// <summary>
        /// 将添加到列表的PDF往末移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pdfmerge_bottom_label_Click(object sender, EventArgs e)
        {
            // Same guard and append step as the itopdf move-to-end handler, applied to the
            // pdfmerge list.
            if (pdfmerge_files_list_view.SelectedItems.Count > 0
                && pdfmerge_files_list_view.SelectedItems[pdfmerge_files_list_view.SelectedItems.Count - 1].Index < pdfmerge_files_list_view.Items.Count - 1)
            {
                pdfmerge_files_list_view.BeginUpdate();
                int selected_count = pdfmerge_files_list_view.SelectedItems.Count;
                foreach (ListViewItem SelectedItem in pdfmerge_files_list_view.SelectedItems)
                {
                    ListViewItem current_Item = SelectedItem;
                    int temp = SelectedItem.Index;
                    pdfmerge_files_list_view.Items.RemoveAt(temp);
                    pdfmerge_files_list_view.Items.Insert(pdfmerge_files_list_view.Items.Count, current_Item);
                }
                pdfmerge_files_list_view.EndUpdate();
            }
            pdfmerge_files_list_view.Focus();
        }


        /// <summary>
        /// 程序支持说明窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeedbackInfoMenu_Click(object sender, EventArgs e)
        {
            // Shown modally without an owner, so this handler returns only after the dialog
            // closes.
            FeedbackWin feedbacfForm = new FeedbackWin();
            feedbacfForm.ShowDialog();
        }

        /// <summary>
        /// 关于我们
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutUsMenu_Click(object sender, EventArgs e)
        {
            // Shown modally with this form as owner.
            AboutUsWin feedbacfForm = new AboutUsWin();
            feedbacfForm.ShowDialog(this);
        }

        /// <summary>
        /// 点击菜单按钮是，弹出功能是菜单列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void show_context_menu_btn_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button opens the menu, at the click point given in the button's own
            // coordinates.
            if (e.Button == MouseButtons.Left)
            {
                // 显示菜单栏
                this.main_title_menu.Show(((Button)sender), new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// 删除需要分割的页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void partition_delete_page_radio_CheckedChanged(object sender, EventArgs e)
        {

            // This handler also fires when the radio is unchecked, including by the revert below,
            // so it acts only when the radio becomes checked.
            if (partition_delete_page_radio.Checked)
            {
                // All four licence flags must be true; the empty branch leaves the user's choice
                // as it is.
                if (_is_register_code_valid && _is_machine_code_valid && _is_product_type_valid && _is_license_type_valid)
                {

                }
                else
                {
                    // Falls back to parition_by_page_radio before the message box, so the form
                    // already shows the allowed option when the message appears.
                    parition_by_page_radio.Checked = true;
                    partition_delete_page_radio.Checked = false;
                    MessageBox.Show("正式版才能使用此功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        /// <summary>
        /// 保留需要分割的页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void partition_retain_page_radio_CheckedChanged(object sender, EventArgs e)
        {
            // Same licence check and fallback to parition_by_page_radio as the delete-page option.
            if (partition_retain_page_radio.Checked)
            {
                if (_is_register_code_valid && _is_machine_code_valid && _is_product_type_valid && _is_license_type_valid)
                {

                }
                else
                {
                    parition_by_page_radio.Checked = true;
                    partition_retain_page_radio.Checked = false;
                    MessageBox.Show("正式版才能使用此功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
    

        /// <summary>
        ///转换为PDF 单个或者多个文件分别转换 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itopdf_onebyone_radio_CheckedChanged(object sender, EventArgs e)
        {
            // Only a change to checked is tested, so the unchecking done in the else branch does
            // not show the message twice.
            if (itopdf_onebyone_radio.Checked)
            {
                //注册码及机器码有效
                if (_is_register_code_valid && _is_machine_code_valid && _is_product_type_valid && _is_license_type_valid)
                {

                }
                else
                {
                    // itopdf_merge_one_radio is the fallback whenever the licence check fails.
                    itopdf_merge_one_radio.Checked = true;
                    itopdf_onebyone_radio.Checked = false;
                    MessageBox.Show("正式版才能使用此功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// 合并某个文件夹下所有图片文件并转换为PDF文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itopdf_merge_folder_radio_CheckedChanged(object sender, EventArgs e)
        {
            // Same check as the one-by-one option, with the same fallback to
            // itopdf_merge_one_radio.
            if (itopdf_merge_folder_radio.Checked)
            {
                if (_is_register_code_valid && _is_machine_code_valid && _is_product_type_valid && _is_license_type_valid)
                {

                }
                else
                {
                    itopdf_merge_one_radio.Checked = true;
                    itopdf_merge_folder_radio.Checked = false;
                    MessageBox.Show("正式版才能使用此功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only when disposing is true, that is, through
            // Dispose() and not from a finalizer; base.Dispose then releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


    }
}
