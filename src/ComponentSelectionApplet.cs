/*
 * Builds a modal picker where the user chooses a GIS component from a tree of product families and
 * their tables. InitView opens the modal page. InitialLoad records the tree's client ID and adds a
 * standard-families root whose children are top-level family names. When a "PF_" node is expanded,
 * PopulateNodeChildren reads the tree's selection state and PopulateProductFamilyNode adds
 * sub-family folders, plus table leaves whose monikers create GIS components. OnTableSelect turns
 * a selected table node into an "Owner.Family.CommonID" moniker and closes the modal view with it,
 * using the tree client ID kept in applet state because only InitialLoad looks up the control.
 */
using System;
using System.Collections;

using Welririx.Core ;
using Welririx.Core.Business ;
using Welririx.Core.Data ;
using Welririx.Databound.Core;
using Welririx.GISLib;
using Welririx.Core.Images;
using Welririx.Core.Security;
using Welririx.Core.Security.Provider;
using Welririx.Core.Business.Utils;
using Welririx.Core.GIS.PushPin;
using Welririx.Core.Properties;
using Welririx.Core.Queue;

using Welririx.MetaData ;
using Welririx.UI.Web ;
using Welririx.UI.Web.Applets ;
using Welririx.UI.Web.Controls ;
using Welririx.UI.Web.Messages ;
using Welririx.UI.Web.ProductionControls ;


namespace Welririx.MyWelririx
{
	public class ComponentSelectionApplet : ChildVisualApplet
	{
		#region --- Constants ---

		const string _currPageStateId = "CurrentPage";
		const string _trTableID = "trProdFamily";
		const string _trTableStateId = "trTableClientId";

		/// <summary>
		/// Node IDs are a prefix plus a primary key, e.g. "PF_12" or "Tbl_7". ExtractPrimaryKey
		/// parses the digits after the first underscore, and the prefix decides whether a node is
		/// expanded or can be selected.
		/// </summary>
		const string TableNodePrefix = "Tbl_";
		const string ProductFamilyNodePrefix = "PF_";
		/// <summary>
		/// The root text also acts as a selector: PopulateProductFamiliesRootNode and
		/// ConstructProductFamiliesRootNode compare against these strings to pick the enhancement
		/// filter and the root node ID.
		/// </summary>
		const string ProductFamiliesRootNodeText_Welririx = "Standard Product Families";
		const string ProductFamiliesRootNodeText_Agency = "Enhancement Product Families";
		const string ProductFamiliesRootNodeID_Welririx = "ProdFamWelririx";
		const string ProductFamiliesRootNodeID_Agency = "ProdFamAgency";

		/// <summary>
		/// Class monikers passed to ServerApplication.NewComponent to create a single product
		/// family and a product family collection.
		/// </summary>
		const string ProductFamilyClass = "Welririx.MetaData.ProductFamily";
		const string ProductFamilyCollectionClass = "Welririx.MetaData.ProductFamilyCollection";

		const char _separator = '$';

		private const string WindowTitle = "Select GIS Component";
		/// <summary>
		/// Pixel size passed to OpenModalWindow in InitView.
		/// </summary>
		private const int WindowWidth = 450;
		private const int WindowHeight = 550;
		#endregion

		/// <summary>
		/// Client ID of the product-family tree, captured in InitialLoad and carried across
		/// requests through the trTableClientId state key. The selection handlers use it to read
		/// the tree's posted value.
		/// </summary>
		private string _trTableClientId;
 
		/// <summary>
		/// Kept in applet state under the CurrentPage key and removed by CleanUpStateSettings.
		/// </summary>
		private string CurrentPage
		{
			get
			{
				return (string) GetStateValue(_currPageStateId);
			}
			set
			{
				SaveStateValue(_currPageStateId, value);
			}
		}


		/// <summary>
		/// Page that InitView opens as the modal window, relative to the base page path.
		/// </summary>
		protected override string PageUrl 
		{ 
			get
			{
				return base.PagePath + "/SelectComponent.aspx"; 
			}
		}

		//*****************************************************************************
		// 
		// GIS specifc methods for state settings and initial loading. 
		//
		//*****************************************************************************

		protected override Result RetrieveStateSettings()
		{
			Result res = base.RetrieveStateSettings ();
			// Restores the tree client ID written by SaveStateSettings on the previous request;
			// without it, the selection handlers cannot look up the tree's value.
			_trTableClientId    = (string) GetStateValue (_trTableStateId);
			return res; 
		}

		protected override void SaveStateSettings(bool final)
		{
			// Written on every save, final or not, so the next request's RetrieveStateSettings
			// finds it.
			SaveStateValue (_trTableStateId, _trTableClientId);
			base.SaveStateSettings (final);
		}

		protected override void CleanUpStateSettings()
		{
			// Clears both state keys this applet owns before the base cleanup runs.
			ClearStateValue (_currPageStateId);
			ClearStateValue (_trTableStateId);
			base.CleanUpStateSettings ();
		}

		public override Result InitView()
		{
			Result result = Result.Success;

			string title= "";
			// The title lookup and the window opening are accumulated into one Result with += and
			// neither stops the other, so the window is opened even if the localized title fails
			// to load.
			result += Core.ServerApplication.Strings.LoadLocalString(ref title, this, "ComponentSelectionTitle");		

			result += base.OpenModalWindow(PageUrl, WindowWidth, WindowHeight, title);

			return result;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			// Replaces the initial Success with the base result, so later += calls add to whatever
			// the base load reported.
			res = base.InitialLoad ();

			// Populate the Product Families tree

			Tree tree = (Tree) FindControl(_trTableID);
			// If the tree control is not on the page, no client ID is recorded and no root node is
			// added.
			if (tree != null)
			{
				_trTableClientId = tree.ClientID;        
				// InitialLoad shows only the standard (non-enhancement) families root.
				res += PopulateProductFamiliesRootNode(ProductFamiliesRootNodeText_Welririx);            
			}

			return res;
		}

		#region --- Tree control Specific Code ---

		/// <summary>
		/// Handles a tree expand request by reading the posted TreeSelectionState through the saved
		/// client ID. Only nodes with the "PF_" prefix get children loaded; roots and table leaves
		/// return Success with nothing added.
		/// </summary>
		public Result PopulateNodeChildren()
		{
			Result res = Result.Success;

			TreeSelectionState selectionState = GetControlValue(this._trTableClientId) as TreeSelectionState;
			string nodeID = selectionState.ActionNodeId;

			if (nodeID.StartsWith(ProductFamilyNodePrefix))
			{
				// Populate Component children of this node.
				res = PopulateProductFamilyNode(nodeID);
			}

			return res;
		}

		/// <summary>
		/// Populates the 'Product Families' root node which is the first tree node
		/// under which all user product families are loaded.
		/// </summary>
		/// <param name="ProductFamiliesRootNodeText">text of root node</param>
		/// <returns></returns>
		protected Result PopulateProductFamiliesRootNode(string ProductFamiliesRootNodeText)
		{
			Result res = Result.Success;

			// Retrieve the product families by using the Product Family Collection class.
			IProductFamilyCollection pfColl 
				= (IProductFamilyCollection) ServerApplication.NewComponent(ComponentSelectionApplet.ProductFamilyCollectionClass, null, CurrentUser);

			// The where clause matches IsEnhancementFamily 'Y' only when the enhancement root text
			// is passed, and 'N' for any other text. Results are ordered by name ascending.
			DBOperativeCollection optCollWhere = new DBOperativeCollection();
			//just load up agency prod fams or enhance. no need for both
			if(ProductFamiliesRootNodeText == ProductFamiliesRootNodeText_Agency)
				optCollWhere.Add(new IDOperativeByCommonID("MetaData", "ProductFamily.IsEnhancementFamily", ComparisonOperator.Equal, 'Y'));
			else
				optCollWhere.Add(new IDOperativeByCommonID("MetaData", "ProductFamily.IsEnhancementFamily", ComparisonOperator.Equal, 'N'));
			
			DBOperativeCollection optCollOrderBy = new DBOperativeCollection();
			optCollOrderBy.Add(new IDOperativeByCommonID ("MetaData", "ProductFamily.Name", OrderByDirection.Asc));
			res += pfColl.Load(null, optCollWhere, optCollOrderBy);

			TreeNodeWeb ProductFamiliesRootNode = ConstructProductFamiliesRootNode(ProductFamiliesRootNodeText);

			ProductFamiliesRootNode.IsInitiallyExpanded = true;
			// Iterate through collection to populate the tree
			foreach (IProductFamily pf in pfColl)
			{
				//Only create Top level nodes. 
				//Ex. Load CadastralLvl1 in PF_CADASTRAL tree node. Do not load CadastralLvl2
				//Ex. Load Extents in PF_MetaData tree node. Do not load Extents.View

				bool exists = false;
				string name = pf.Name;
				// Keeps only the text before the first dot, e.g. "Extents.View" becomes "Extents",
				// so dotted sub-families fold into their top-level name.
				if (name.IndexOf(".") != -1)
				{
					name = name.Substring(0, name.IndexOf("."));
				}

				// Linear scan over the nodes already added. Because the collection is ordered by
				// name, the first family with a given top-level name supplies that node's primary
				// key.
				for(int i = 0; i != ProductFamiliesRootNode.Children.Count && exists == false; i++)
				{
					if (name == ProductFamiliesRootNode.Children[i].DisplayText)
					{
						exists = true;
					}
				}
				
				if (exists == false)
				{
					string productFamilyIDWithPrefix = ProductFamilyNodePrefix + pf.PrimaryKey;
					TreeNodeWeb productFamilyNode = ConstructProductFamilyNode(productFamilyIDWithPrefix, name);
					ProductFamiliesRootNode.Children.Add(productFamilyNode);
				}				
			}

			// The whole root, with all its children, is sent to the client in one add command
			// under the "Root" parent.
			res += Page.AddCommand(new CmdAddTreeNode(this._trTableClientId, "Root", ProductFamiliesRootNode));
			return res;
		}


		/// <summary>
		/// Populates the children of a Product Family node.
		/// </summary>
		/// <param name="productFamilyNode"></param>
		/// <returns></returns>
		protected Result PopulateProductFamilyNode(string productFamilyNode)
		{
			Result res = Result.Success;

			// Clears the node's existing children on the client first, so expanding the same node
			// again does not duplicate them.
			res += Page.AddCommand(new CmdResetNode(this._trTableClientId, productFamilyNode));

			// Extract the PrimaryKey from the nodeID
			int pf_primaryKey = ExtractPrimaryKey(productFamilyNode);

			// Now load the product family with given primary key
			IProductFamily pf 
				= (IProductFamily)ServerApplication.NewComponent(ComponentSelectionApplet.ProductFamilyClass, null, CurrentUser);

			if(pf !=  null)
			{
				pf.PrimaryKey = pf_primaryKey;
				res += pf.LoadByKey();

				IProductFamilyCollection pfColl 
					= (IProductFamilyCollection) ServerApplication
					.NewComponent(ComponentSelectionApplet.ProductFamilyCollectionClass, null, CurrentUser);

				res += pfColl.SetOrderBy( "Name", OrderByDirection.Asc );
				// Loads every product family, unfiltered, so sub-families of this one can be found
				// by name prefix.
				res += pfColl.Load();

				string familyName = pf.Name;

				ArrayList nodeNames = new ArrayList();
				//Loop using a . because agency products can have a dot in the name...
				foreach (IProductFamily cpf in pfColl)
				{
					if (cpf.Name.StartsWith(familyName + "."))
					{
						bool exists = false;
						// Takes the text after the family name and its dot, cut at the next dot.
						// E.g. with family "Cadastral", the name "Cadastral.Lvl1.Parcels" gives
						// "Lvl1".
						string name = cpf.Name.Substring(familyName.Length + 1);
						if (name.IndexOf(".") != -1)
						{
							name = name.Substring(0, name.IndexOf("."));
						}

						// nodeNames holds the segments already added, so each appears once. The
						// first family in name order with that segment supplies the node key, and
						// its "PF_" ID lets the child be expanded through this same method.
						for(int i = 0; i != nodeNames.Count && exists == false; i++)
						{
							if (name == (string)nodeNames[i])
							{
								exists = true;
							}
						}
				
						if (exists == false)
						{
							nodeNames.Add(name);
							string productFamilyIDWithPrefix = ProductFamilyNodePrefix + cpf.PrimaryKey;
							res += Page.AddCommand(new CmdAddTreeNode(this._trTableClientId, productFamilyNode, ConstructProductFamilyNode(productFamilyIDWithPrefix, name)));
						}
					}
				}

				// Tables of the loaded family are added as leaves after the sub-family folders,
				// sorted by name.
				res += pf.Tables.SetOrderBy( "Name", OrderByDirection.Asc );
				foreach (ITable tbl in pf.Tables)
				{
                    String moniker = tbl.ProductFamily.Owner + "." + tbl.ProductFamily.Name + "." + tbl.CommonID;

                    // A table gets a leaf only when its "Owner.Family.CommonID" moniker creates an
                    // IGISComponent and its primary key is not 1. The node text is "Name
                    // (CommonID)".
                    if (ValidComponent(moniker) && (int)tbl.PrimaryKey != 1)
                    {
                        res += Page.AddCommand(new CmdAddTreeNode(this._trTableClientId, productFamilyNode, ConstructTableNode(TableNodePrefix + tbl.PrimaryKey, tbl.Name + " (" + tbl.CommonID + ")")));
                    }
				}

			}

			return res;
		}

        /// <summary>
        /// Creates the component for the moniker and accepts it only if it implements
        /// IGISComponent; any exception during creation counts as not valid.
        /// </summary>
        private bool ValidComponent(String Moniker)
        {
            bool valid = false;

            try
            {
                IComponent component = ServerApplication.NewComponent(Moniker, CurrentUser);
                if (component is IGISComponent)
                {
                    valid = true;
                }
            }
            catch (Exception)
            {
                valid = false;
            }

            return valid;
        }

		/// <summary>
		/// Constructs the 'Product Families' Tree Node.
		/// </summary>
		/// <param name="ProductFamiliesRootNodeText">text of root node</param>
		/// <returns></returns>
		private TreeNodeWeb ConstructProductFamiliesRootNode(string ProductFamiliesRootNodeText)
		{
			// Any text other than the standard root text gets the enhancement root ID.
			string nodeId = "";
			if(ProductFamiliesRootNodeText == ProductFamiliesRootNodeText_Welririx)
				nodeId = ProductFamiliesRootNodeID_Welririx;
			else
				nodeId = ProductFamiliesRootNodeID_Agency;

			TreeNodeWeb node = new TreeNodeWeb(nodeId, ProductFamiliesRootNodeText);
			node.IconUrl = "none";
			node.IsSortedByText = true;
			return node;
		}

		/// <summary>
		/// Constructs the Product family Node.
		/// </summary>
		/// <param name="productFamilyID">Product family id with 'PF_' prefix</param>
		/// <param name="productFamilyName">Product family name</param>
		/// <returns></returns>
		private TreeNodeWeb ConstructProductFamilyNode(string productFamilyID, string productFamilyName)
		{
			TreeNodeWeb node = new TreeNodeWeb(productFamilyID, productFamilyName);
			node.IconUrl = "folder";
			return node;
		}

		/// <summary>
		/// Constructs the Table Node.
		/// </summary>
		/// <param name="tableID">Table id with 'Tbl_' prefix</param>
		/// <param name="tableName">Table name</param>
		/// <returns></returns>
		private TreeNodeWeb ConstructTableNode(string tableID, string tableName)
		{
			TreeNodeWeb node = new TreeNodeWeb(tableID, tableName);
			node.IconUrl = "page";
			// Marks table nodes as leaves, so the tree offers no expansion for them.
			node.MightHaveChildren = false;
			return node;
		}

		/// <summary>
		/// Extracts the primary key from node ID.
		/// </summary>
		/// <param name="nodeID">node ID which contains the primary key</param>
		/// <returns></returns>
		private int ExtractPrimaryKey(string nodeID)
		{
			int tbl_primaryKey = 0;
			// Removes everything up to and including the first underscore and parses the rest,
			// e.g. "Tbl_7" gives 7. If parsing fails, TryParse leaves 0; an ID with no underscore
			// is parsed whole.
			int.TryParse(nodeID.Remove(0, nodeID.IndexOf('_') + 1), out tbl_primaryKey);

			return tbl_primaryKey;
		}
		
		
		/// <summary>
		/// Tests to see if this table is a GISComponent
		/// </summary>
		/// <param name="parent">Parent Component for which Nav Prop is attempted</param>
		/// <param name="agencyMoniker">Agency Moniker for which to test </param>
		/// <returns></returns>
		private bool ValidComponent(Component parent, string agencyMoniker)
		{
			Result res = Result.Success;
			bool valid = true;

			// Splits a three-part moniker: the text between the first and last dot is the product
			// family, and the text after the last dot is the common ID. E.g.
			// "Own.Fam.PipeCollection" gives "Fam" and, once the suffix is stripped, "Pipe".
			int i = agencyMoniker.IndexOf(".");
			int j = agencyMoniker.LastIndexOf(".");
			string productFam = null;
			string commonID = null;

			// A moniker with fewer than two dots, or one starting with a dot, produces an error
			// Result and the method returns false.
			if (i > 0 && j > 0 && j-i > 0)
			{
				productFam = agencyMoniker.Substring(i+1, j-i-1);
				commonID = agencyMoniker.Substring(j+1);

				if (commonID != null && commonID.ToUpper().EndsWith("COLLECTION"))
				{
					commonID = commonID.Substring(0, commonID.ToUpper().IndexOf("COLLECTION"));
				}
			}
			else
			{
				res = new Result(2017, ResultSeverity.Error, agencyMoniker + " is an invalid Moniker");
			}

			string parentProperty = null;
			string childProperty = null;

			if (res.IsSuccess)
			{
				// Valid only when the schema lookup finds a column that links the child table back
				// to the parent.
				res = GetParentChildLinks(parent, commonID, productFam, out parentProperty, out childProperty);

				if (parentProperty == null || childProperty == null )
				{
					valid = false;
				}
			}
			else
			{
				valid = false;
			}

			return valid; 
		}

		/// <summary>
		/// Loads the child table's schema through the parent's provider, then looks for the first
		/// column whose foreign-key common ID, after its last dot, equals the parent's component
		/// name (case-insensitive). On a match, parentProperty is the common ID of the parent's
		/// schema column named like that foreign-key column, and childProperty is the child
		/// column's common ID, a dot, and parentProperty. If the load fails or nothing matches,
		/// both outputs stay null.
		/// </summary>
		private static Result GetParentChildLinks(IComponent parent, string commonID, string productFam, out string parentProperty , out string childProperty )
		{
			Result res = Result.Success;
			parentProperty = null;
			childProperty = null;
			SchemaTable schema;
			
			res = ServerApplication.GetSchemaLoader(parent.GetProvider()).GetTableInfo(productFam, commonID, out schema);
			if(res.IsSuccess) 
			{
				IDictionaryEnumerator schemaEnumerator = schema.Columns.GetNameEnumerator();

				while(schemaEnumerator.MoveNext())
				{
					SchemaColumn col = schemaEnumerator.Value as SchemaColumn;
	
					if(col.FKeyAsCommonID != null && col.FKeyAsCommonID.Length > 0 && 
						col.FKeyAsCommonID.IndexOf(".") > -1 )                
					{
						string parentCode = col.FKeyAsCommonID.Substring(col.FKeyAsCommonID.LastIndexOf(".") + 1);

						if (parentCode.ToUpper() == Moniker.GetCompName(parent.MonikerName).ToUpper())
						{
							//child is the current schema table
							parentProperty = parent.GetTheSchemaTable().Columns.GetByName(col.FKeyColName).CommonID ;
                            childProperty = col.CommonID + "." + parentProperty;                         
							break;
						}
					}                
				}                   
			}

			return res;
		}


		#endregion
	
        /// <summary>
        /// Handles the choice of a node: a node without the "Tbl_" prefix shows the localized
        /// "SelectionIsNotATable" message and returns without closing the modal.
        /// </summary>
        public Result OnTableSelect( params object[] args )
        {
			Result result = Result.Success;
			object relatedComponentID = null;
			int tbl_primaryKey = 0;
			TreeSelectionState selectionState = GetControlValue(this._trTableClientId) as TreeSelectionState;
			string nodeID = selectionState.ActionNodeId;

			if (!selectionState.ActionNodeId.StartsWith(TableNodePrefix))
			{
				string message  = "";
				ServerApplication.Strings.LoadLocalString(ref message, this, "SelectionIsNotATable");	
					
				result += base.OpenMessageBox(message);
				return result;
			}

			tbl_primaryKey = ExtractPrimaryKey(nodeID);

			// A key of 0 from a failed parse skips the load, so the view is closed with a null
			// component ID.
			if (tbl_primaryKey > 0)
			{
				ITable tbl = (ITable) ServerApplication.NewComponent("Welririx.MetaData.Table", CurrentUser);
				tbl.Key = tbl_primaryKey;
				result += tbl.LoadByKey();
				
				if (result.IsSuccess)
				{
					// Builds the same "Owner.Family.CommonID" moniker that
					// PopulateProductFamilyNode checked when it added the leaf.
					relatedComponentID = tbl.ProductFamily.Owner + "." + tbl.ProductFamily.Name + "." + tbl.CommonID;
				}
			}
		  
			if (result.IsSuccess)
			{	
				// Closes the modal and passes the moniker back to the caller. A failed table load
				// skips this, and the failed Result is returned with the window still open.
				result += base.CloseModalView(true, relatedComponentID);
			}
		   
			return result;
        }
    } 
}
