using System;
using System.Collections.Generic;
using System.Data;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.BIE.Steps
{
    //This is a validation step
    //This is responsible for Executing the actual step
   
    public class ValidationStep:StepBase,IGetAuditInfo
    {
        /// <summary>
        /// A new audit item is made on each run. GetAuditInfo returns the last one, or null before
        /// any run.
        /// </summary>
        AuditItem _auditItem;
        string _name, _description, _type, _colName;

        /// <summary>
        /// Executes the step
        /// </summary>
        /// <param name="engine">the engine can be used to log messages to the UI</param>
        /// <param name="row">current row of data being processed</param>
        /// <param name="dataBag">the dataBag object can be used to share information between steps, its global to all tables and all steps</param>
        /// <param name="previousStep">Refrence to the previous step, may be useful in the future?</param>
        /// <returns></returns>
        public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
        { 
            // The check below needs dataBag to cast to IDictionary<string, object>, as an
            // ExpandoObject does. The ValidationData set created there is then shared by every
            // later step and row.
            _auditItem = new AuditItem("Validation Step", StepID);

            //To Make sure the dataBag object has a ValidationData object otherwise we cant add to the validation list
            if (!((IDictionary<string, object>)(dataBag as dynamic)).ContainsKey("ValidationData"))
            {
                (dataBag as dynamic).ValidationData = new dsdValidation();
            }

             //Ok lets get the validation data
            dsdValidation valBag = (dsdValidation)(dataBag as dynamic).ValidationData;

            //Dermine the validation type we are going to use...
            ValidationType valType = ValidationType.Information;
            // The match ignores case. "E" means Error and "W" means Warning. Any other value,
            // including "I", stays Information.
            switch (_type.ToUpper())
            { 
                case "E":
                    valType = ValidationType.Error;
                    break;
                case "W":
                    valType = ValidationType.Warning;
                    break;
            }
            
            //Ok Lets Add the Error, GO!GO!GO!EXECUTE EXECUTE EXECUTE
            valBag.AddValidation(valType, _name, _description, row, _colName);
            
            //Set Audit Info Complete... just for UI debugging and auditing
            _auditItem.StepResult = true;
            _auditItem.LogText = String.Format("Validation Added: {0}, {1}, {2}", valType, _name, _description);
            
            // The step always reports success and passes the incoming row on unchanged.
            StepResult result= new StepResult();
            result.CurrentData = row;
            result.ExecuteResult = true;
            
            return result;
        }

        /// <summary>
        /// These are the dsdSteps.BIEFlowchartStepProperty objects
        /// </summary>
         public override void LoadStepProperties(Dictionary<string, string> stepProperties)
        { 
            //Extract properties we need
            string val;
            // A missing key leaves that field at its earlier value, which is null before the first
            // load.
            // The names ValidationStepShape saves the settings under.
            if(stepProperties.TryGetValue("ValidationName",out val)) _name = val;
            if (stepProperties.TryGetValue("ValidationDescription", out val)) _description = val;
            if (stepProperties.TryGetValue("ValidationType", out val)) _type = val;
            if (stepProperties.TryGetValue("ValidationColumnName", out val)) _colName = val;
        }

        /// <summary>
        /// Used to get auditting and logging information
        /// </summary>
        /// <returns></returns>
        public AuditItem GetAuditInfo()
        {
            return _auditItem;
        }
        
    }
}
