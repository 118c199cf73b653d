// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// How BRIVOVEX uses the diagram (BIE flowchart editor): shapes are its own RadDiagramShape
// subclasses, keyed by Id (the GUID of their step row). Save() gives a string kept in the database
// and Load(string) rebuilds the diagram, raising ShapeDeserialized per shape so the editor can load
// the step; ShapeSerialized is raised per shape during Save. A shape dropped from the toolbox also
// arrives through ShapeDeserialized. ItemsChanged reports removals so deleted steps lose their rows.
//
// The stand-in's Save/Load use a small XML format of its own (shape type, Id, position; connection
// ends, points and stroke). It does not read layouts written by the Telerik product: Load of such
// a string gives an empty diagram.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A ListBox laid out on a Canvas, whose items are RadDiagramShapes and RadDiagramConnections.
    /// From ListBox: Items (Count, indexer, Add, Remove), SelectionChanged, Drop, PreviewKeyDown, Tag.
    /// </summary>
    public class RadDiagram : ListBox
    {
        /// <summary>Data format under which the toolbox drags a template shape.</summary>
        internal static readonly string ShapeDataFormat = typeof(RadDiagramShape).FullName;

        private static readonly ItemsPanelTemplate CanvasPanel = StubTemplates.Panel(typeof(Canvas));
        private readonly UndoRedoService _undoRedoService = new UndoRedoService();

        public RadDiagram()
        {
            ItemsPanel = CanvasPanel;
            SelectionMode = SelectionMode.Extended;
            AllowDrop = true;
        }

        public IEnumerable<RadDiagramShape> Shapes
        {
            get { return Items.OfType<RadDiagramShape>().ToList(); }
        }

        public IEnumerable<RadDiagramConnection> Connections
        {
            get { return Items.OfType<RadDiagramConnection>().ToList(); }
        }

        public UndoRedoService UndoRedoService
        {
            get { return _undoRedoService; }
        }

        public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;
        public event EventHandler<ShapeSerializationRoutedEventArgs> ShapeSerialized;
        public event EventHandler<ShapeSerializationRoutedEventArgs> ShapeDeserialized;
        public event EventHandler<ConnectionSerializationRoutedEventArgs> ConnectionSerialized;

        /// <summary>Declared for the XAML that wires it; not raised (dragging a connection's end, below, raises no event).</summary>
        public event EventHandler<ManipulationRoutedEventArgs> ConnectionManipulationStarted;

        /// <summary>Declared for the XAML that wires it; not raised (dragging a connection's end, below, raises no event).</summary>
        public event EventHandler<ManipulationRoutedEventArgs> ConnectionManipulationCompleted;

        public void RemoveShape(IShape shape)
        {
            Items.Remove(shape);
        }

        public void AddConnection(RadDiagramConnection connection, bool isUndoable)
        {
            Items.Add(connection);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadDiagramItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadDiagramShape();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var handler = ItemsChanged;
            if (handler != null)
                handler(this, new DiagramItemsChangedEventArgs(e.Action, e.OldItems));
        }

        /// <summary>Serialises the diagram, raising ShapeSerialized and ConnectionSerialized per item.</summary>
        public string Save()
        {
            var root = new XElement("Diagram");
            foreach (var shape in Shapes)
            {
                var element = new XElement("Shape",
                    new XAttribute("Type", shape.GetType().AssemblyQualifiedName),
                    new XAttribute("Id", shape.Id ?? ""),
                    new XAttribute("Left", Number(Canvas.GetLeft(shape))),
                    new XAttribute("Top", Number(Canvas.GetTop(shape))));
                if (!double.IsNaN(shape.Width))
                    element.Add(new XAttribute("Width", Number(shape.Width)));
                if (!double.IsNaN(shape.Height))
                    element.Add(new XAttribute("Height", Number(shape.Height)));
                root.Add(element);
                var handler = ShapeSerialized;
                if (handler != null)
                    handler(this, new ShapeSerializationRoutedEventArgs(shape));
            }
            foreach (var connection in Connections)
            {
                var element = new XElement("Connection",
                    new XAttribute("Name", connection.Name ?? ""),
                    new XAttribute("Source", connection.Source == null ? "" : connection.Source.Id),
                    new XAttribute("Target", connection.Target == null ? "" : connection.Target.Id),
                    new XAttribute("SourceConnectorPosition", connection.SourceConnectorPosition ?? ""),
                    new XAttribute("StartPoint", connection.StartPoint.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("EndPoint", connection.EndPoint.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("StrokeThickness", Number(connection.StrokeThickness)),
                    new XAttribute("ConnectionType", connection.ConnectionType),
                    new XAttribute("TargetCapType", connection.TargetCapType),
                    new XAttribute("AllowDelete", connection.AllowDelete));
                if (connection.Stroke != null)
                    element.Add(new XAttribute("Stroke", connection.Stroke.ToString(CultureInfo.InvariantCulture)));
                if (connection.Content is string)
                    element.Add(new XAttribute("Content", connection.Content));
                root.Add(element);
                var handler = ConnectionSerialized;
                if (handler != null)
                    handler(this, new ConnectionSerializationRoutedEventArgs(connection));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Clears the diagram and rebuilds it from a string written by Save, raising ShapeDeserialized per shape.</summary>
        public void Load(string serializationString)
        {
            Items.Clear();
            if (string.IsNullOrWhiteSpace(serializationString))
                return;
            XElement root;
            try
            {
                root = XElement.Parse(serializationString);
            }
            catch (XmlException)
            {
                return;
            }
            if (root.Name != "Diagram")
                return;

            var shapes = new Dictionary<string, RadDiagramShape>();
            foreach (var element in root.Elements("Shape"))
            {
                var type = Type.GetType((string)element.Attribute("Type") ?? "", false);
                if (type == null || !typeof(RadDiagramShape).IsAssignableFrom(type))
                    continue;
                var shape = (RadDiagramShape)Activator.CreateInstance(type);
                shape.Id = (string)element.Attribute("Id");
                Canvas.SetLeft(shape, ReadNumber(element, "Left", 0));
                Canvas.SetTop(shape, ReadNumber(element, "Top", 0));
                if (element.Attribute("Width") != null)
                    shape.Width = ReadNumber(element, "Width", double.NaN);
                if (element.Attribute("Height") != null)
                    shape.Height = ReadNumber(element, "Height", double.NaN);
                if (!string.IsNullOrEmpty(shape.Id))
                    shapes[shape.Id] = shape;
                Items.Add(shape);
                RaiseShapeDeserialized(shape);
            }

            foreach (var element in root.Elements("Connection"))
            {
                var connection = new RadDiagramConnection
                {
                    Name = (string)element.Attribute("Name") ?? "",
                    SourceConnectorPosition = (string)element.Attribute("SourceConnectorPosition"),
                    StartPoint = Point.Parse((string)element.Attribute("StartPoint") ?? "0,0"),
                    EndPoint = Point.Parse((string)element.Attribute("EndPoint") ?? "0,0"),
                    StrokeThickness = ReadNumber(element, "StrokeThickness", 1),
                    AllowDelete = (bool?)element.Attribute("AllowDelete") ?? true,
                    Content = (string)element.Attribute("Content")
                };
                ConnectionType connectionType;
                if (Enum.TryParse((string)element.Attribute("ConnectionType"), out connectionType))
                    connection.ConnectionType = connectionType;
                CapType capType;
                if (Enum.TryParse((string)element.Attribute("TargetCapType"), out capType))
                    connection.TargetCapType = capType;
                var stroke = (string)element.Attribute("Stroke");
                if (!string.IsNullOrEmpty(stroke))
                    connection.Stroke = (Brush)new BrushConverter().ConvertFromInvariantString(stroke);
                RadDiagramShape end;
                if (shapes.TryGetValue((string)element.Attribute("Source") ?? "", out end))
                    connection.Source = end;
                if (shapes.TryGetValue((string)element.Attribute("Target") ?? "", out end))
                    connection.Target = end;
                Items.Add(connection);
            }
        }

        private void RaiseShapeDeserialized(RadDiagramShape shape)
        {
            var handler = ShapeDeserialized;
            if (handler != null)
                handler(this, new ShapeSerializationRoutedEventArgs(shape));
        }

        /// <summary>
        /// A shape dragged from the toolbox: a new shape of the same type is placed at the drop point.
        /// The drop is left unhandled, so the diagram's own Drop handlers run after this.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var template = e.Data.GetData(ShapeDataFormat) as RadDiagramShape;
            if (template == null)
                return;
            var shape = (RadDiagramShape)Activator.CreateInstance(template.GetType());
            var point = e.GetPosition(this);
            Canvas.SetLeft(shape, point.X);
            Canvas.SetTop(shape, point.Y);
            Items.Add(shape);
            RaiseShapeDeserialized(shape);
        }

        private static string Number(double value)
        {
            return (double.IsNaN(value) ? 0 : value).ToString("R", CultureInfo.InvariantCulture);
        }

        private static double ReadNumber(XElement element, string name, double fallback)
        {
            double value;
            var text = (string)element.Attribute(name);
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }

    /// <summary>Base of shapes and connections: IsSelected (from ListBoxItem), Content, Tag.</summary>
    public class RadDiagramItem : ListBoxItem
    {
    }

    /// <summary>
    /// A shape: Id, Connectors[name].AbsolutePosition, UseDefaultConnectors,
    /// IsConnectorsManipulationEnabled, plus ContentControl members (Content, Style, DataContext,
    /// BorderBrush, Foreground, Cursor, Tag, Loaded). Dragging it with the left button moves it.
    /// </summary>
    public class RadDiagramShape : RadDiagramItem, IShape
    {
        private readonly ConnectorCollection _connectors;
        private Point? _dragOffset;

        public RadDiagramShape()
        {
            Id = Guid.NewGuid().ToString();
            _connectors = new ConnectorCollection(this);
            Canvas.SetLeft(this, 0);
            Canvas.SetTop(this, 0);
        }

        public string Id { get; set; }

        public bool UseDefaultConnectors { get; set; }

        public bool IsConnectorsManipulationEnabled { get; set; }

        /// <summary>The shape's connection points by side name ("Left", "Top", "Right", "Bottom").</summary>
        public ConnectorCollection Connectors
        {
            get { return _connectors; }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var canvas = VisualTreeHelper.GetParent(this) as IInputElement;
            if (canvas == null)
                return;
            var point = e.GetPosition(canvas);
            _dragOffset = new Point(point.X - Canvas.GetLeft(this), point.Y - Canvas.GetTop(this));
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var canvas = VisualTreeHelper.GetParent(this) as IInputElement;
            if (_dragOffset == null || !IsMouseCaptured || canvas == null)
                return;
            var point = e.GetPosition(canvas);
            Canvas.SetLeft(this, Math.Max(0, point.X - _dragOffset.Value.X));
            Canvas.SetTop(this, Math.Max(0, point.Y - _dragOffset.Value.Y));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            _dragOffset = null;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }
    }

    /// <summary>RadDiagramShape.Connectors: an indexer by side name.</summary>
    public class ConnectorCollection
    {
        private readonly RadDiagramShape _shape;

        internal ConnectorCollection(RadDiagramShape shape)
        {
            _shape = shape;
        }

        public RadDiagramConnector this[string name]
        {
            get { return new RadDiagramConnector(_shape, name); }
        }
    }

    /// <summary>A connection point of a shape; AbsolutePosition is in diagram coordinates.</summary>
    public class RadDiagramConnector
    {
        private readonly RadDiagramShape _shape;
        private readonly string _name;

        internal RadDiagramConnector(RadDiagramShape shape, string name)
        {
            _shape = shape;
            _name = name;
        }

        public Point AbsolutePosition
        {
            get
            {
                double left = Canvas.GetLeft(_shape), top = Canvas.GetTop(_shape);
                double width = _shape.ActualWidth, height = _shape.ActualHeight;
                if (double.IsNaN(left)) left = 0;
                if (double.IsNaN(top)) top = 0;
                switch (_name)
                {
                    case "Left": return new Point(left, top + height / 2);
                    case "Top": return new Point(left + width / 2, top);
                    case "Right": return new Point(left + width, top + height / 2);
                    case "Bottom": return new Point(left + width / 2, top + height);
                    default: return new Point(left + width / 2, top + height / 2);
                }
            }
        }
    }

    /// <summary>
    /// A line between two points: Stroke, StrokeThickness, StrokeDashArray, StartPoint, EndPoint,
    /// Source, Target, SourceConnectorPosition, ConnectionType, TargetCapType, AllowDelete, Content
    /// (a label shown at the start point).
    /// </summary>
    public class RadDiagramConnection : RadDiagramItem
    {
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(RadDiagramConnection), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(RadDiagramConnection), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeDashArrayProperty =
            DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(RadDiagramConnection), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(RadDiagramConnection), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender, OnStartPointChanged));

        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(RadDiagramConnection), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender));

        public RadDiagramConnection()
        {
            AllowDelete = true;
            Background = Brushes.Transparent;
            Canvas.SetLeft(this, 0);
            Canvas.SetTop(this, 0);
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); }
            set { SetValue(StrokeDashArrayProperty, value); }
        }

        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }

        public IShape Source { get; set; }
        public IShape Target { get; set; }
        public string SourceConnectorPosition { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public CapType TargetCapType { get; set; }
        public bool AllowDelete { get; set; }

        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var point = (Point)e.NewValue;
            Canvas.SetLeft(d as UIElement, point.X);
            Canvas.SetTop(d as UIElement, point.Y);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var pen = new Pen(Stroke ?? Brushes.Black, StrokeThickness);
            if (StrokeDashArray != null)
                pen.DashStyle = new DashStyle(StrokeDashArray, 0);
            var end = new Point(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
            drawingContext.DrawLine(pen, new Point(0, 0), end);
            if (end.X != 0 || end.Y != 0)
            {
                var direction = new Vector(end.X, end.Y);
                direction.Normalize();
                var normal = new Vector(-direction.Y, direction.X);
                double size = 6 + StrokeThickness * 2;
                var figure = new PathFigure { StartPoint = end, IsClosed = true, IsFilled = true };
                figure.Segments.Add(new LineSegment(end - direction * size + normal * size / 2, false));
                figure.Segments.Add(new LineSegment(end - direction * size - normal * size / 2, false));
                drawingContext.DrawGeometry(Stroke ?? Brushes.Black, null, new PathGeometry(new[] { figure }));
            }
        }

        // ---- dragging the end point onto a shape ----
        // The step shapes add links whose target end lies loose below them; the user drags that end
        // onto the next step, which becomes the Target.

        private bool _draggingEnd;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var canvas = VisualTreeHelper.GetParent(this) as IInputElement;
            if (canvas != null && (e.GetPosition(canvas) - EndPoint).Length <= 10)
            {
                _draggingEnd = true;
                CaptureMouse();
                e.Handled = true;
                return;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var canvas = VisualTreeHelper.GetParent(this) as IInputElement;
            if (_draggingEnd && IsMouseCaptured && canvas != null)
                EndPoint = e.GetPosition(canvas);
        }

        /// <summary>The end is dropped: the shape under it (other than the source) becomes the Target, or none.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!_draggingEnd)
                return;
            _draggingEnd = false;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            var diagram = ItemsControl.ItemsControlFromItemContainer(this) as RadDiagram;
            if (diagram == null)
                return;
            Target = diagram.Shapes.FirstOrDefault(s => s != Source
                && new Rect(Canvas.GetLeft(s), Canvas.GetTop(s), s.ActualWidth, s.ActualHeight).Contains(EndPoint));
        }
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    /// <summary>Event data of ShapeSerialized and ShapeDeserialized: the shape.</summary>
    public class ShapeSerializationRoutedEventArgs : RadRoutedEventArgs
    {
        internal ShapeSerializationRoutedEventArgs(IShape shape) : base(null, shape)
        {
            Shape = shape;
        }

        public IShape Shape { get; private set; }
    }

    /// <summary>Event data of ConnectionSerialized; OriginalSource is the connection.</summary>
    public class ConnectionSerializationRoutedEventArgs : RadRoutedEventArgs
    {
        internal ConnectionSerializationRoutedEventArgs(RadDiagramConnection connection) : base(null, connection)
        {
        }
    }

    /// <summary>Event data of ConnectionManipulationStarted/Completed: Connection and Handled.</summary>
    public class ManipulationRoutedEventArgs : RadRoutedEventArgs
    {
        public RadDiagramConnection Connection { get; internal set; }
    }

    /// <summary>Event data of RadDiagram.ItemsChanged: Action and the removed items.</summary>
    public class DiagramItemsChangedEventArgs : EventArgs
    {
        internal DiagramItemsChangedEventArgs(NotifyCollectionChangedAction action, System.Collections.IList oldItems)
        {
            Action = action;
            OldItems = oldItems == null ? new object[0] : oldItems.Cast<object>().ToArray();
        }

        public NotifyCollectionChangedAction Action { get; private set; }
        public IEnumerable<object> OldItems { get; private set; }
    }
}

namespace Telerik.Windows.Diagrams.Core
{
    /// <summary>What BRIVOVEX's step UIs receive as a shape; Id is the step row's GUID.</summary>
    public interface IShape
    {
        string Id { get; }
    }

    /// <summary>RadDiagramConnection.ConnectionType; BRIVOVEX sets Polyline.</summary>
    public enum ConnectionType
    {
        Polyline
    }

    /// <summary>RadDiagramConnection.TargetCapType; BRIVOVEX sets Arrow2Filled. The stand-in draws every connection with a filled arrow head.</summary>
    public enum CapType
    {
        Arrow2Filled
    }

    /// <summary>Global diagram settings; BRIVOVEX sets RoutingGridSize (stored only: the stand-in draws straight lines).</summary>
    public static class DiagramConstants
    {
        public static double RoutingGridSize { get; set; }
    }

    /// <summary>A command with an undo action, as built by the editor's Delete button.</summary>
    public class UndoableDelegateCommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        /// <summary>The name and the undo action are accepted but unused: nothing in BRIVOVEX undoes.</summary>
        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        internal void Execute()
        {
            if (_execute != null && (_canExecute == null || _canExecute(null)))
                _execute(null);
        }
    }

    /// <summary>RadDiagram.UndoRedoService: ExecuteCommand runs the command.</summary>
    public class UndoRedoService
    {
        public void ExecuteCommand(UndoableDelegateCommand command)
        {
            command.Execute();
        }
    }
}
