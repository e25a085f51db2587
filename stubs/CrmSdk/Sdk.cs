// Stand-in for the Dynamics CRM 4.0 SDK (Microsoft.Crm.Sdk), which no package registry serves.
// It holds only the entity and property types that the project's files use.
using System;
using System.Collections.Generic;

namespace Microsoft.Crm.Sdk
{
    public abstract class BusinessEntity
    {
    }

    /// <summary>
    /// Properties is a plain List here, whereas the real DynamicEntity keeps a PropertyCollection
    /// that can be indexed by attribute name.
    /// </summary>
    public class DynamicEntity : BusinessEntity
    {
        public DynamicEntity(string name)
        {
            Name = name;
            Properties = new List<Property>();
        }

        public string Name { get; set; }
        public List<Property> Properties { get; private set; }
    }

    public class BusinessEntityCollection
    {
        public BusinessEntityCollection()
        {
            BusinessEntities = new List<BusinessEntity>();
        }

        public string EntityName { get; set; }
        public List<BusinessEntity> BusinessEntities { get; set; }
    }

    public class CrmAuthenticationToken
    {
        public int AuthenticationType { get; set; }
        public string CrmTicket { get; set; }
        public string OrganizationName { get; set; }
    }

    public abstract class Property
    {
        public string Name { get; set; }
    }

    public abstract class Property<T> : Property
    {
        public T Value { get; set; }
    }

    public class CrmReference
    {
        public Guid Value { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    public class Lookup : CrmReference { }
    public class Customer : CrmReference { }

    public class Key { public Guid Value { get; set; } }
    public class Picklist { public int Value { get; set; } public string name { get; set; } }
    public class Status { public int Value { get; set; } public string name { get; set; } }
    public class CrmBoolean { public bool Value { get; set; } }
    public class CrmDateTime { public DateTime UserTime { get; set; } }
    public class CrmDecimal { public decimal Value { get; set; } }
    public class CrmFloat { public double Value { get; set; } }
    public class CrmMoney { public decimal Value { get; set; } }
    public class CrmNumber { public int Value { get; set; } }
    public class EntityNameReference { public string Value { get; set; } }

    public class KeyProperty : Property<Key> { }
    public class StringProperty : Property<string> { }
    public class PicklistProperty : Property<Picklist> { }
    public class CrmBooleanProperty : Property<CrmBoolean> { }
    public class CrmDateTimeProperty : Property<CrmDateTime> { }
    public class CrmDecimalProperty : Property<CrmDecimal> { }
    public class CrmFloatProperty : Property<CrmFloat> { }
    public class CrmMoneyProperty : Property<CrmMoney> { }
    public class CrmNumberProperty : Property<CrmNumber> { }
    public class LookupProperty : Property<Lookup> { }
    public class CustomerProperty : Property<Customer> { }
    public class StatusProperty : Property<Status> { }
    public class StateProperty : Property<string> { }
    public class EntityNameReferenceProperty : Property<EntityNameReference> { }
}

namespace Microsoft.Crm.Sdk.Query
{
    public enum LogicalOperator { And, Or }

    /// <summary>
    /// Only three of the real SDK's condition operators are defined here; NotEqual, GreaterThan and
    /// In, for example, are missing.
    /// </summary>
    public enum ConditionOperator { Equal, Like, Null }

    public abstract class ColumnSetBase { }

    public class AllColumns : ColumnSetBase { }

    public class ConditionExpression
    {
        public string AttributeName { get; set; }
        public ConditionOperator Operator { get; set; }
        public object[] Values { get; set; }
    }

    public class FilterExpression
    {
        public FilterExpression()
        {
            Conditions = new List<ConditionExpression>();
        }

        public LogicalOperator FilterOperator { get; set; }
        public List<ConditionExpression> Conditions { get; private set; }

        public void AddCondition(string attributeName, ConditionOperator conditionOperator, params object[] values)
        {
            Conditions.Add(new ConditionExpression { AttributeName = attributeName, Operator = conditionOperator, Values = values });
        }
    }

    public abstract class QueryBase
    {
        public string EntityName { get; set; }
        public ColumnSetBase ColumnSet { get; set; }
    }

    /// <summary>
    /// The real QueryExpression also has Orders, LinkEntities and PageInfo, and the real
    /// FilterExpression has nested Filters; none of these exist here.
    /// </summary>
    public class QueryExpression : QueryBase
    {
        public QueryExpression(string entityName)
        {
            EntityName = entityName;
        }

        public bool Distinct { get; set; }
        public FilterExpression Criteria { get; set; }
    }
}
