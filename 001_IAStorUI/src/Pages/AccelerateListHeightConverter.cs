namespace IAStorUI.Pages
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	/// <summary>
	/// Handling in ScrollViewer scale, calculate height
	/// </summary>
	[ValueConversion(typeof(double), typeof(double))]
	public class AccelerateListHeightConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Raises the bound height to at least the sum of the content grid's row minimums, then
		/// removes the non-star rows, leaving the height the star rows may share.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The cast throws unless the bound value is a boxed double; a null or other type is
			// not handled.
			double height = (double)value;
			ScrollViewer scrollViewer = parameter as ScrollViewer;
			if (scrollViewer != null)
			{
				Grid content = scrollViewer.Content as Grid;
				if (content != null)
				{
					double rowsHeight = 0;
					//calculate the scale summation of minimal height
					foreach (RowDefinition rowDef in content.RowDefinitions)
					{
						if (rowDef.MinHeight > 0)
						{
							rowsHeight += rowDef.MinHeight;
						}
						else
						{
							// A row with no MinHeight counts at its rendered size, which is zero
							// before the first layout pass.
							rowsHeight += rowDef.ActualHeight;
						}
					}
					//ensure the scale of current height is more than summation
					if (rowsHeight > height)
					{
						height = rowsHeight;
					}
					//subtract the actual height of every row whose height is not star
					foreach (RowDefinition rowDef in content.RowDefinitions)
					{
						if (!rowDef.Height.IsStar)
						{
							// Example: 300 bound, rows 50 fixed and star with MinHeight 100 gives
							// 300 minus 50, so 250.
							height -= rowDef.ActualHeight;
						}
					}
				}
			}
			return height;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
