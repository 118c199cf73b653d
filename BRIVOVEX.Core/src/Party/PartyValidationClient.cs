/*
 * Validates party rows in a typed dataset and gathers the findings in a ValidationCollection.
 * Validate clears old dataset errors, runs every party row through the per-field checks in a fixed
 * order, and increments a counter that ValidationProgress reports. Each field check first clears
 * its own earlier messages, then adds a warning or error keyed by table name, row index and
 * column. The picklist checks on country and state run only when isServer is false.
 */
using System;

using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.RefPicklist;
using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Party {
	public class PartyValidationClient {
		/// <summary>
		/// Counts the party rows handled by the current Validate run, deleted rows included, and is
		/// reset to 0 when each run starts.
		/// </summary>
		private int _validationCount = 0;
		public int ValidationProgress(){
			return _validationCount;
		}

		public ValidationCollection Validate(dsdParty data, bool isServer) {
			_validationCount = 0;
			DataSetHelper.ClearAllDataSetErrors(data);
			ValidationCollection validationData = new ValidationCollection();

			foreach (dsdParty.DG35Party_PartyRow pRow in data.DG35Party_Party) {
				ValidateParty(pRow, validationData, isServer);
				_validationCount++;
			}
			return validationData;
		}

		private void ValidateParty(dsdParty.DG35Party_PartyRow partyRow, ValidationCollection validationData, bool isServer) {
			// Deleted rows are skipped, because reading a deleted row's fields throws.
			if (partyRow.RowState == System.Data.DataRowState.Deleted)
				return;

			ValidateParty_Name(partyRow, validationData);
			ValidateParty_Country(partyRow, validationData, isServer);
			ValidateParty_StateProvince(partyRow, validationData, isServer);
			ValidateParty_Zipcode(partyRow, validationData);
		}

		public bool ValidateParty_Country(dsdParty.DG35Party_PartyRow partyRow, ValidationCollection validationData, bool isServer) {
			partyRow.SetColumnError("Country", null);
			validationData.ClearValidation(partyRow, "Country");

			// Outside US and CA, postal codes get no format check, so any old Zipcode message is
			// cleared here as well.
			if (partyRow.Country != "US" && partyRow.Country != "CA") {
				partyRow.SetColumnError("Zipcode", null);
				validationData.ClearValidation(partyRow, "Zipcode");
			}

			// An empty country passes, and a non-empty one must be in the ISO country picklist. A
			// miss is only a warning.
			if (!isServer && !string.IsNullOrEmpty(partyRow.Country) && !RefPicklistCache.ValidateRefPicklistData(partyRow.Country, RefPickListContexts.ISOCOUNTRIES)) {
				validationData.AddValidation("BRIVOVEX", "Party", "PartyCountry_Invalid", 
					partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "Country", ValidationType.Warning);
				return false;
			}
			else
				return true;
		}

		public bool ValidateParty_StateProvince(dsdParty.DG35Party_PartyRow partyRow, ValidationCollection validationData, bool isServer) {
			partyRow.SetColumnError("State", null);
			validationData.ClearValidation(partyRow, "State");

			// Only US states and CA provinces are checked against picklists. An empty State, or a
			// State for any other country, is accepted.
			if (!isServer && !string.IsNullOrEmpty(partyRow.State)) {
				if (partyRow.Country == "US" && !RefPicklistCache.ValidateRefPicklistData(partyRow.State, RefPickListContexts.ACI_STATES)) {
					validationData.AddValidation("BRIVOVEX", "Party", "PartyState_Invalid", 
						partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "State", ValidationType.Warning);
					return false;
				}
				else if (partyRow.Country == "CA" && !RefPicklistCache.ValidateRefPicklistData(partyRow.State, RefPickListContexts.ACI_PROVINCES)) {
					validationData.AddValidation("BRIVOVEX", "Party", "PartyProvince_Invalid", 
						partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "State", ValidationType.Warning);
					return false;
				}
			}
			return true;
		}
		
		public bool ValidateParty_Name(dsdParty.DG35Party_PartyRow partyRow, ValidationCollection validationData) {
			partyRow.SetColumnError("Name", null);
			validationData.ClearValidation(partyRow, "Name");

			// Only an exactly empty string fails, and it is an error rather than a warning.
			if (partyRow.Name == "") {
				validationData.AddValidation("BRIVOVEX", "Party", "PartyName_Required", 
					partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "Name", ValidationType.Error);
				return false;
			}
			else
				return true;
		}

		public bool ValidateParty_Zipcode(dsdParty.DG35Party_PartyRow partyRow, ValidationCollection validationData) {
			partyRow.SetColumnError("Zipcode", null);
			validationData.ClearValidation(partyRow, "Zipcode");

			// For US or CA with a non-empty code, the country-specific format check decides the
			// result.
			if (!string.IsNullOrEmpty(partyRow.Zipcode) && (partyRow.Country == "US" || partyRow.Country == "CA")) {
				if (!Utility.Validations.Validate_ZIPcode_Format(partyRow.Country, partyRow.Zipcode)) {
					validationData.AddValidation("BRIVOVEX", "Party", "PartyZipcode_InvalidFormat", 
						partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "Zipcode", ValidationType.Error);
					return false;
				}
			}
			else if (partyRow.Zipcode != null && partyRow.Zipcode.Length > 9) {
				validationData.AddValidation("BRIVOVEX", "Party", "PartyZipcode_InvalidLength", 
					partyRow.Table.TableName, partyRow.Table.Rows.IndexOf(partyRow), "Zipcode", ValidationType.Error);
			}

			return true;
		}
	}
}
