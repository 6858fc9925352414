namespace IAStorUI.Pages
{
	using System;
	using System.Globalization;
	using System.Windows.Controls;
	using System.Windows.Data;

	/// <summary>
	/// Handling in ScrollViewer scale, calculate width
	/// </summary>
	[ValueConversion(typeof(double), typeof(double))]
	public class AccelerateListWidthConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Same steps as the height converter over columns, but the result is halved for two
		/// side-by-side lists.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double width = (double)value;
			ScrollViewer scrollViewer = parameter as ScrollViewer;
			if (scrollViewer != null)
			{
				Grid content = scrollViewer.Content as Grid;
				if (content != null)
				{
					double columnsWidth = 0;
					//calculate the scale summation of minimal width
					foreach (ColumnDefinition columnDef in content.ColumnDefinitions)
					{
						if (columnDef.MinWidth > 0)
						{
							columnsWidth += columnDef.MinWidth;
						}
						else
						{
							// A column with no MinWidth counts at its rendered width, which is
							// zero before layout.
							columnsWidth += columnDef.ActualWidth;
						}
					}
					//ensure the scale of current width is more than summation
					if (columnsWidth > width)
					{
						width = columnsWidth;
					}
					//subtract the actual width of every column whose width is not star
					foreach (ColumnDefinition columnDef in content.ColumnDefinitions)
					{
						if (!columnDef.Width.IsStar)
						{
							width -= columnDef.ActualWidth;
						}
					}
				}
			}
			// Example: 500 bound, one 100 fixed column leaves 400, so each half gets 200; the
			// result can go negative.
			return (width / 2);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
