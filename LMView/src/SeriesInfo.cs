namespace GraphicsUtility.UI
{
    /// <summary>
    /// Name, colour and axis of one chart series, set in a chain: new SeriesInfo().Name("a").Color(c).
    /// </summary>
    public class SeriesInfo
    {
        private string sName;
        private System.Drawing.Color objColor;
        private bool bOnY2Axis;

        public SeriesInfo Name(string name)
        {
            sName = name;
            return this;
        }

        public string Name()
        {
            return sName;
        }

        public SeriesInfo Color(System.Drawing.Color color)
        {
            objColor = color;
            return this;
        }

        public SeriesInfo IsOnY2Axis(bool onY2Axis)
        {
            bOnY2Axis = onY2Axis;
            return this;
        }
    }
}
