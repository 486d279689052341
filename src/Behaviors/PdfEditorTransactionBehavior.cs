/*
 * Lets bindings reach a PdfEditor's undo state. The behavior copies the editor's CanUndo and
 * CanRedo into its own dependency properties and publishes the editor's PushTransaction method as
 * a delegate. A view model bound to the behavior can then read undo state and record transactions
 * without holding the control. Attaching subscribes to the editor's change events; detaching
 * removes them and clears the published values.
 */
using HandyControl.Interactivity;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.Transactions;
using System;
using System.Windows;

namespace PDFConverter.Behaviors
{
    public class PdfEditorTransactionBehavior:Behavior<PdfEditor>
    {
       

        /// <summary>
        /// 撤销数据
        /// </summary>
        public static readonly DependencyProperty CanUndoProperty = DependencyProperty.Register("CanUndo", typeof(bool), typeof(PdfEditorTransactionBehavior), new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });
        /// <summary>
        /// 恢复数据
        /// </summary>
        public static readonly DependencyProperty CanRedoProperty = DependencyProperty.Register("CanRedo", typeof(bool), typeof(PdfEditorTransactionBehavior), new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });
        /// <summary>
        /// Binds two-way by default, like the two flags, so the delegate set in OnAttached flows
        /// out to the bound source without Mode=TwoWay in XAML.
        /// </summary>
        public static readonly DependencyProperty PushTransactionActionProperty = DependencyProperty.Register("PushTransactionAction", typeof(Action<ITransaction>), typeof(PdfEditorTransactionBehavior), new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });


        public bool CanUndo
        {
            get { return (bool)GetValue(CanUndoProperty); }
            set { base.SetValue(CanUndoProperty, value); }
        }

        public bool CanRedo
        {
            get { return (bool)GetValue(CanRedoProperty); }
            set { base.SetValue(CanRedoProperty, value); }
        }

        public Action<ITransaction> PushTransactionAction
        {
            get { return (Action<ITransaction>)GetValue(PushTransactionActionProperty); }
            set { base.SetValue(PushTransactionActionProperty, value); }
        }
       

        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.CanUndoChanged += AssociatedObject_CanUndoChanged;
            base.AssociatedObject.CanRedoChanged += AssociatedObject_CanRedoChanged;
            // The flags are not read here; they keep their current values, false by default, until
            // the editor raises its first change event.
            PushTransactionAction = base.AssociatedObject.PushTransaction;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.CanUndoChanged -= AssociatedObject_CanUndoChanged;
            base.AssociatedObject.CanRedoChanged -= AssociatedObject_CanRedoChanged;
            // Clearing the delegate and the flags pushes null and false to the bound source, so it
            // stops calling into a detached editor and shows undo and redo as unavailable.
            PushTransactionAction = null;
            CanUndo = false;
            CanRedo = false;

            base.OnDetaching();
        }

        private void AssociatedObject_CanUndoChanged(object sender, EventArgs e)
        {
            CanUndo = AssociatedObject.CanUndo;
        }

        private void AssociatedObject_CanRedoChanged(object sender, EventArgs e)
        {
            CanRedo = AssociatedObject.CanRedo;
        }
    }
}
