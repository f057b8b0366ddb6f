/*
 * Renders a simple bar chart. GenerateChart sets the labels, stores the value range and height,
 * and then data binds the repeater, whose ItemDataBound handler sizes one bar image per value. The
 * range and height fields must be set before DataBind, because the handler reads them while
 * binding.
 */
using System;
using System.Collections;


namespace WelneNix.Controls
{
	/// <summary>
	/// Summary description for ChartControl.
	/// </summary>
	public class ChartControl : System.Web.UI.UserControl
	{
		private int xMinimum;
		private int xMaximum;
		
		protected System.Web.UI.WebControls.Label lXAxisLabel;
		private int maxTableHeight;
		protected System.Web.UI.WebControls.Label lHeading;
		protected System.Web.UI.WebControls.Label lXAxisMax;
		protected System.Web.UI.WebControls.Label lXAxisMin;
		protected System.Web.UI.WebControls.Label lYAxisMax;
		protected System.Web.UI.WebControls.Label lYAxisMin;
		protected System.Web.UI.WebControls.Repeater rptBar;

		/// <summary>
		/// max must exceed min, because the bar scaling divides by their difference, and equal
		/// values would throw a divide-by-zero.
		/// </summary>
		public void GenerateChart(string title, ICollection collection, string xAxisMaxLabel, string xAxisMinLabel, string xAxisLabel, int max, int min, string yAxisMaxLabel, string yAxisMinLabel, int maxTableHeight)
		{
			lHeading.Text = title;
			lXAxisMax.Text = xAxisMaxLabel;
			lXAxisMin.Text = xAxisMinLabel;
			lXAxisLabel.Text = xAxisLabel;
			lYAxisMax.Text = yAxisMaxLabel;
			lYAxisMin.Text = yAxisMinLabel;
			
			this.xMaximum = max;
			this.xMinimum = min;
			this.maxTableHeight = maxTableHeight;

			rptBar.DataSource = collection;
			rptBar.DataBind();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.rptBar.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rptBar_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void rptBar_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			if(e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item ||e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
			{
				System.Web.UI.WebControls.Image img = e.Item.FindControl("iBar") as System.Web.UI.WebControls.Image;
				
				// Items that are not boxed int values are skipped and keep the template's image
				// size.
				if(e.Item.DataItem is int)
				{
					int value = (int)e.Item.DataItem;
					int adjustedValue = value > this.xMaximum ? this.xMaximum : value;
					adjustedValue = value < this.xMinimum ? xMinimum : adjustedValue;
					// Example with min 0, max 100 and height 75: a value of 40 gives 40*75/100 =
					// 30 px, and 150 is clamped to 100 and gives 75 px; integer division drops any
					// fraction.
					int scaledValue = Convert.ToInt32(adjustedValue * this.maxTableHeight  / (this.xMaximum - this.xMinimum));
				
					img.Height = scaledValue;
					img.Width = 3;
					// The tooltip shows the unclamped value.
					img.ToolTip = value.ToString();
				}
			}
			else if(e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Header)
			{
				System.Web.UI.WebControls.Image img = e.Item.FindControl("iSpacer") as System.Web.UI.WebControls.Image;
				
				// The header spacer gets the full chart height, which fixes the table height
				// whatever the bars are.
				img.Height = maxTableHeight;
				img.Width = 2;
			}
		}
	}
}
