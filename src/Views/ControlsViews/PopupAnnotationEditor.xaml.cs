/*
 * Lets a popup annotation editor be dragged with the left mouse button. A press records the start
 * point in this control's coordinates and captures the mouse. Each move while that point is set
 * raises PopupDragging with the start and current points. Release raises PopupDragged, clears the
 * point and releases capture. The DockPanel handlers send the inner panel's button events through
 * the same overrides.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDFConverter.Models;
using PDFConverter.Tools;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TextBlock = System.Windows.Controls.TextBlock;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PDFConverter.Views.ControlsViews;

public partial class PopupAnnotationEditor : UserControl
{
    /// <summary>
    /// Start of the current drag in this control's coordinates; null means no drag is active, and
    /// move and release then raise no events.
    /// </summary>
    private Point? _lastMouseDownPoint = null;

    public PopupAnnotationEditor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 鼠标拖拽事件
    /// </summary>
    public event EventHandler<PopupDragEventArgs> PopupDragging;

    /// <summary>
    /// 鼠标拖拽事件
    /// </summary>
    public event EventHandler<PopupDragEventArgs> PopupDragged;

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // Cleared before the handled check, so a press that was already handled leaves no drag
        // active.
        _lastMouseDownPoint = null;
        if (e.Handled) return;

        _lastMouseDownPoint = e.GetPosition(this);
        // Capture keeps move and release events coming here even after the pointer leaves the
        // control, so a drag ends only on release.
        this.CaptureMouse();
        e.Handled = true;
        base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (e.Handled) return;
        if (_lastMouseDownPoint != null)
        {
            var CurrentMousePosition = e.GetPosition(this);
            // Both points are relative to this control, so the offset is current minus start; for
            // example, start (10,5) and current (30,20) give a move of (20,15).
            PopupDragging?.Invoke(this, new(_lastMouseDownPoint.Value, CurrentMousePosition));
        }

        base.OnMouseMove(e);
    }
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        if (e.Handled) return;
        if (_lastMouseDownPoint != null)
        {
            var CurrentMousePosition = e.GetPosition(this);

            var lastMouseDownPoint = _lastMouseDownPoint.Value;
            PopupDragged?.Invoke(this, new(lastMouseDownPoint, CurrentMousePosition));
            // Cleared before capture is released so that any events raised while releasing see no
            // active drag.
            _lastMouseDownPoint = null;
            this.ReleaseMouseCapture();
        }
        // The release is marked handled even when no drag was active.
        e.Handled = true;
        base.OnMouseUp(e);
    }

    /// <summary>
    /// Sends the panel's release through the control's own override.
    /// </summary>
    private void DockPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        this.OnMouseLeftButtonUp(e);
    }

    private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.OnMouseLeftButtonDown(e);
    }

    /// <summary>
    /// 鼠标拖拽参数
    /// </summary>
    public class PopupDragEventArgs : EventArgs
    {
        public PopupDragEventArgs(Point mouseDownPoint, Point currentMousePoint)
        {
            MouseDownPoint = mouseDownPoint;
            CurrentMousePoint = currentMousePoint;
        }

        /// <summary>
        /// 鼠标在开始拖拽时的坐标点，在控件坐标系
        /// </summary>
        public Point MouseDownPoint { get; }
        /// <summary>
        /// 当前鼠标位置，在控件坐标系
        /// </summary>
        public Point CurrentMousePoint { get; }
    }
}

/// <summary>
/// Fixed sample data of two popup annotation child items with display text only.
/// </summary>
public class PopupAnnotationEditorDesignViewModel
{
    public PopupAnnotationEditorDesignViewModel()
    {
        AnnotationChildItems = new[]
        {
            new PdfPopupAnnotationChildItemModel(0)
            {
                Contents = "Deep dark fantasy", 
                Text = "Van",
                ModificationDate =  "2077/01/01"
            },
            new PdfPopupAnnotationChildItemModel(1)
            {
                Contents = "King", 
                Text = "Billy herrinton", 
                ModificationDate = "2077/01/01"
            }
        };
    }
    
    public PdfPopupAnnotationChildItemModel[] AnnotationChildItems { get; }
}
