/*
 * Scales a form's controls in proportion to the form's size. The rectangles of a form and all its
 * nested controls are recorded into oldCtrl in depth-first order, the form first. controlAutoSize
 * computes width and height ratios against entry 0, and AutoScaleControl then walks the tree in
 * the same order, taking one entry per control through the ctrlNo cursor. The walk relies on the
 * control tree keeping the shape and order it had when recorded. The static helpers separately
 * disable or enable input controls throughout a container.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace backup.client {
    /// <summary>
    /// 窗体容器自动缩放，保持控件长、宽、左边距、上边距跟随窗体的改变而改变
    /// </summary>
    internal class FormHelper {
        /// <summary>
        /// Cursor into oldCtrl: 0 means controlAutoSize has recorded nothing yet; during a walk it
        /// points at the next control's entry.
        /// </summary>
        private int ctrlNo;
        public List<controlRect> oldCtrl = new List<controlRect>();

        public struct controlRect {
            public int Left;
            public int Top;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// 将控件的宽，高，左边距，顶边距存储在列表中
        /// </summary>
        /// <param name="mForm">
        /// 放在控件集合遍历前！
        /// </param>
        public void controllInitializeSize(Control mForm) {
            // Call before any other recording, because the form's own entry must be oldCtrl[0],
            // the divisor for scaling.
            controlRect cRect;
            cRect.Left = mForm.Left;
            cRect.Top = mForm.Top;
            cRect.Width = mForm.Width;
            cRect.Height = mForm.Height;
            oldCtrl.Add(cRect);
            AddControl(mForm);
        }

        //递归获取所有子控件的 宽，高，左边距，顶边距 并存储到列表中
        private void AddControl(Control ctl) {
            foreach (Control c in ctl.Controls) {
                controlRect cRect;
                cRect.Left = c.Left;
                cRect.Top = c.Top;
                cRect.Width = c.Width;
                cRect.Height = c.Height;
                oldCtrl.Add(cRect);
                if (c.Controls.Count > 0)
                    AddControl(c);
            }
        }
        /// <summary>
        /// 当窗体大小改变时，控件自动跟随窗体的大小改变
        /// 放在事件Form1_SizeChanged里！
        /// </summary>
        /// <param name="mForm"></param>
        public void controlAutoSize(Control mForm) {
            float wScale, hScale;

            //第一次启动事件后保存控件的数据
            if (ctrlNo == 0) {
                // On the first call the base size is the form's PreferredSize rather than its
                // current size, and Left and Top are zero.
                controlRect cRect;
                cRect.Left = 0;
                cRect.Top = 0;
                cRect.Width = mForm.PreferredSize.Width;
                cRect.Height = mForm.PreferredSize.Height;
                oldCtrl.Add(cRect);
                AddControl(mForm);
            }

            // A base width of 400 and a current width of 600 give wScale 1.5, so a child recorded
            // at Left 20, Width 100 becomes Left 30, Width 150; the int casts truncate.
            wScale = (float)mForm.Width / oldCtrl[0].Width;
            hScale = (float)mForm.Height / oldCtrl[0].Height;
            // Setting 1 skips the form's own entry and, being non-zero, stops later calls from
            // recording again.
            ctrlNo = 1;//这句代码不可以少，而且必须放在这个位置，否则，它就不会等窗口的所有控件都扫描完了，才开始执行
            AutoScaleControl(mForm, wScale, hScale);

        }

        private void AutoScaleControl(Control ctl, float wScale, float hScale) {
            int ctrLeft0, ctrTop0, ctrWidth0, ctrHeight0;

            foreach (Control c in ctl.Controls) {
                //获取控件的Left,Top,Width,Height
                ctrLeft0 = oldCtrl[ctrlNo].Left;
                ctrTop0 = oldCtrl[ctrlNo].Top;
                ctrWidth0 = oldCtrl[ctrlNo].Width;
                ctrHeight0 = oldCtrl[ctrlNo].Height;

                //根据窗体缩放的比例确定控件的值
                c.Left = (int)(ctrLeft0 * wScale);//左边距
                c.Top = (int)(ctrTop0 * hScale);//顶边距
                c.Width = (int)(ctrWidth0 * wScale);//宽度
                c.Height = (int)(ctrHeight0 * hScale);//高度
                // Advancing before recursing into children mirrors AddControl, which stores a
                // control before its descendants.
                ctrlNo += 1;
                if (c.Controls.Count > 0)
                    AutoScaleControl(c, wScale, hScale);
                //列宽之和不足表格宽度时，让各列自动填充满表格
                if (ctl is DataGridView) {
                    // This runs when the parent being walked is a DataGridView, once per child
                    // control. Columns are sized to their contents, and the grid switches to Fill
                    // when their total is narrower than the grid, otherwise to DisplayedCells.
                    DataGridView dgv = (ctl as DataGridView);
                    Cursor.Current = Cursors.WaitCursor;
                    int w = 0;
                    // 关键是计算出来宽度
                    for (int j = 0; j < dgv.Columns.Count; j++) {
                        dgv.AutoResizeColumn(j, DataGridViewAutoSizeColumnMode.AllCells);
                        w += dgv.Columns[j].Width;
                    }
                    if (w >= ctl.Size.Width) {
                        dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
                    } else {
                        dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    }
                    Cursor.Current = Cursors.Default;
                }
            }

        }

        public static void DisableControl(Control ctl) {
            foreach (Control c in ctl.Controls) {
                if (c.Controls.Count > 0)
                    DisableControl(c);
                // Children are handled before the control itself; text boxes become read-only
                // rather than disabled, and other control types are left untouched.
                if (c is Button || c is CheckBox || c is RadioButton) {
                    c.Enabled = false;
                } else if (c is TextBox) {
                    ((TextBox)c).ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// 启用控件
        /// </summary>
        /// <param name="ctl"></param>
        public static void EnableControl(Control ctl) {
            foreach (Control c in ctl.Controls) {
                if (c.Controls.Count > 0)
                    EnableControl(c);
                if (c is Button || c is CheckBox || c is RadioButton) {
                    c.Enabled = true;
                } else if (c is TextBox) {
                    ((TextBox)c).ReadOnly = false;
                }
            }
        }

        /// <summary>
        /// 只启用按钮
        /// </summary>
        /// <param name="ctl"></param>
        public static void EnableButton(Control ctl) {
            foreach (Control c in ctl.Controls) {
                if (c.Controls.Count > 0)
                    EnableButton(c);
                // Only Button matches; check boxes and radio buttons are not Button subclasses, so
                // they keep their state.
                if (c is Button) {
                    c.Enabled = true;
                }
            }
        }

    }
}
