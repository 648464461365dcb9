/*
 * Turns a Freemium_Type value into six boolean flags for binding. The constructor stores the type
 * and the detail and admin texts, then sets exactly the one flag that matches the type. Every
 * other flag stays false, and a type with no matching case leaves all six false. The flags raise
 * no change notification, so later changes to them are not pushed to the view.
 */
namespace Canvas.ViewModel
{
	public class VMFreemium
	{
		readonly Common.Enumeration.Freemium_Type _freemiumType;
		public bool NotLosingUsersOrFeatures { get; set; }
		public bool NotLosingUsersLosingFeatures { get; set; }
		public bool LosingUsersNotLosingFeaturesAdmin { get; set; }
		public bool LosingUsersNotLosingFeaturesNonAdmin { get; set; }
		public bool LosingUsersAndFeaturesAdmin { get; set; }
		public bool LosingUsersAndFeaturesNonAdmin { get; set; }
		public string LosingFeaturesDetails { get; set; }
		public string AdminName { get; set; }

		public VMFreemium(Common.Enumeration.Freemium_Type freemium_Type, string losingFeaturesDetails, string adminName)
		{
			this._freemiumType = freemium_Type;
			this.LosingFeaturesDetails = losingFeaturesDetails;
			this.AdminName = adminName;
			LoadUIAsPerFreemiumnType();
		}

		/// <summary>
		/// Runs once, from the constructor. _freemiumType is readonly, so the chosen flag can only
		/// change later through the public setters.
		/// </summary>
		void LoadUIAsPerFreemiumnType()
		{
			switch (_freemiumType)
			{
				case Common.Enumeration.Freemium_Type.NotLosingUsersOrFeatures:
					NotLosingUsersOrFeatures = true;
					break;
				case Common.Enumeration.Freemium_Type.NotLosingUsersLosingFeatures:
					NotLosingUsersLosingFeatures = true;
					break;
				case Common.Enumeration.Freemium_Type.LosingUsersNotLosingFeaturesAdmin:
					LosingUsersNotLosingFeaturesAdmin = true;
					break;
				case Common.Enumeration.Freemium_Type.LosingUsersNotLosingFeaturesNonAdmin:
					LosingUsersNotLosingFeaturesNonAdmin = true;
					break;
				case Common.Enumeration.Freemium_Type.LosingUsersAndFeaturesAdmin:
					LosingUsersAndFeaturesAdmin = true;
					break;
				case Common.Enumeration.Freemium_Type.LosingUsersAndFeaturesNonAdmin:
					LosingUsersAndFeaturesNonAdmin = true;
					break;
			}
		}
	}
}
