/*
 * Maps the configuration section registered under "telnotra/data" to typed objects. It has a
 * required provider element that names the data provider type, its constructor parameter string
 * and a connection-string setting, and an optional commands element whose groups collection is
 * keyed by group name. Every property reads and writes the base indexer under its attribute name
 * and casts with as, so a value of another type comes back as null. The StringValidator attributes
 * make loading fail with a configuration error when a value contains any listed character or,
 * where set, falls outside the length range. Current is the entry point other code uses to reach
 * these values.
 */
using System;
using System.Configuration;

namespace Telnotra.Configuration
{
    /// <summary>
    /// The Telnotra Data type custom configuration section.
    /// </summary>
    public sealed class TelnotraDataSectionHandler: ConfigurationSection
    {
        /// <summary>
        /// The Name of the Telnotra Data Handler Section in the ConfigurationFile.
        /// </summary>
        public const string SECTIONNAME = "telnotra/data";

        /// <summary>
        /// The descriptor of the provider section.
        /// </summary>
        [ConfigurationProperty("provider", IsRequired = true)]
        public TelnotraDataProviderConfigurationElement Provider
        {
            get
            {
                // IsRequired makes the configuration system report an error when the provider
                // element is absent from the section.
                return this["provider"] as TelnotraDataProviderConfigurationElement;
            }
            set
            {
                this["provider"] = value;
            }
        }

        /// <summary>
        /// The descriptor of the commands provider
        /// </summary>
        [ConfigurationProperty("commands", IsRequired = false)]
        public TelnotraDataCommandProviderConfigurationElement CommandsProvider
        {
            get
            {
                // Optional: when the commands element is absent the configuration system still
                // supplies an element instance, so this returns default values rather than null.
                return this["commands"] as TelnotraDataCommandProviderConfigurationElement;
            }
            set
            {
                this["commands"] = value;
            }
        }

        /// <summary>
        /// Returns the current instance of the TelnotraDataSectionHandler from
        /// the .NET ConfigurationManager
        /// </summary>
        public static TelnotraDataSectionHandler Current
        {
            get
            {
                // ConfigurationManager caches the section after the first read; the as cast yields
                // null when the section is not declared or is declared with another handler type,
                // so callers must handle null.
                return ConfigurationManager.GetSection(SECTIONNAME) as TelnotraDataSectionHandler;
            }
        }
    }

    /// <summary>
    /// The descriptor of the data provider section.
    /// </summary>
    public sealed class TelnotraDataProviderConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// The provider type.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{};'|\\")]
        public string Type
        {
            get
            {
                // SqlProviderFactory resolves this with Type.GetType, so it must be resolvable
                // from there; brackets are among the rejected characters, which rules out generic
                // type names written with them.
                return this["type"] as string;
            }
            set
            {
                this["type"] = value;
            }
        }

        /// <summary>
        /// The provider name.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = "Oracle.DataAccess.Client", IsRequired = true)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{};'|\\", MinLength = 1, MaxLength = 255)]
        public string Name
        {
            get
            {
                // The validator enforces 1 to 255 characters, so an empty name fails at load time.
                return this["name"] as string;
            }
            set
            {
                this["name"] = value;
            }
        }
        /// <summary>
        /// The general purpose parameter section.
        /// </summary>
        [ConfigurationProperty("params", IsRequired = false)]
        [StringValidator(InvalidCharacters = "~@#$%^&*")]
        public string Params
        {
            get
            {
                // SqlProviderFactory passes this unchanged as the single constructor argument of
                // the provider type. It allows parentheses, brackets, semicolons and quotes, which
                // the type and name attributes reject.
                return this["params"] as string;
            }
            set
            {
                this["params"] = value;
            }
        }
        /// <summary>
        /// The Connection String name
        /// </summary>
        [ConfigurationProperty("connectionString", IsRequired = false)]
        [StringValidator(InvalidCharacters = "~@#$%^&*")]
        public string ConnectionStringName
        {
            get
            {
                // DAValoresCampo reads this value on every query and hands it to
                // ConnectionWrapper.
                return this["connectionString"] as string;
            }
            set
            {
                this["connectionString"] = value;
            }
        }
    }

    /// <summary>
    /// The descriptor of the commands provider.
    /// </summary>
    public sealed class TelnotraDataCommandProviderConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// The provider type.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{};'|\\")]
        public string Type
        {
            get
            {
                return this["type"] as string;
            }
            set
            {
                this["type"] = value;
            }
        }

        /// <summary>
        /// The GetCommandsProcedure name.
        /// </summary>
        [ConfigurationProperty("getCommandsProcedure", DefaultValue = "proc_ZD_GetCommands", IsRequired = false)]
        public string GetCommandsProcedureName
        {
            get
            {
                // The defaults apply when the attribute is omitted, so the commands element can be
                // declared with only its type.
                return this["getCommandsProcedure"] as string;
            }
            set
            {
                this["getCommandsProcedure"] = value;
            }
        }
        /// <summary>
        /// The GetCommandsForGroupProcedure name.
        /// </summary>
        [ConfigurationProperty("getCommandsForGroupProcedure", DefaultValue = "proc_ZD_GetCommandsFromGroup", IsRequired = false)]
        public string GetCommandsForGroupProcedureName
        {
            get
            {
                return this["getCommandsForGroupProcedure"] as string;
            }
            set
            {
                this["getCommandsForGroupProcedure"] = value;
            }
        }

        /// <summary>
        /// The general purpose parameter section.
        /// </summary>
        [ConfigurationProperty("param", DefaultValue = "", IsRequired = false)]
        public string Param
        {
            get
            {
                return this["param"] as string;
            }
            set
            {
                this["param"] = value;
            }
        }

        /// <summary>
        /// The groups section.
        /// </summary>
        [ConfigurationProperty("groups", IsRequired = false)]
        public TelnotraDataCommandGroupConfigurationElementCollection Groups
        {
            get
            {
                // Holds the groups keyed by name; the configuration system supplies an empty
                // collection when no groups element appears.
                return this["groups"] as TelnotraDataCommandGroupConfigurationElementCollection;
            }
            set
            {
                this["groups"] = value;
            }
        }
    }

    /// <summary>
    /// The command group descriptor..
    /// </summary>
    public sealed class TelnotraDataCommandGroupConfigurationElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Command group's indexer.
        /// </summary>
        public TelnotraDataCommandGroupConfigurationElement this[int index]
        {
            get
            {
                // The cast holds because CreateNewElement and Add only put group elements into the
                // collection.
                return (TelnotraDataCommandGroupConfigurationElement)BaseGet(index);
            }

            set
            {
                // Replaces the element at an index by removing it first and inserting the new one
                // at the same position. BaseAdd with an index does not go through the overridden
                // BaseAdd below.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Command group's indexer.
        /// </summary>
        public new TelnotraDataCommandGroupConfigurationElement this[string name]
        {
            get
            {
                // Looks up by the key GetElementKey produces, the group name; an unknown name
                // returns null.
                return (TelnotraDataCommandGroupConfigurationElement)BaseGet(name);
            }
        }

        public void Add(TelnotraDataCommandGroupConfigurationElement element)
        {
            BaseAdd(element);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false means that adding a group whose name is already present does not
            // throw.
            base.BaseAdd(element, false);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            // The configuration system calls this for each group entry it reads from the file.
            return new TelnotraDataCommandGroupConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Group names are the keys, so the string indexer and Remove both work by name and two
            // groups cannot share one.
            return ((TelnotraDataCommandGroupConfigurationElement)element).Name;
        }

        public int IndexOf(TelnotraDataCommandGroupConfigurationElement element)
        {
            // Returns -1 when the element is not in the collection.
            return BaseIndexOf(element);
        }

        public void Remove(TelnotraDataCommandGroupConfigurationElement element)
        {
            // Membership is checked first, so removing an element that was never added does
            // nothing; removal itself is by name.
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(element.Name);
            }
        }
    }

    /// <summary>
    /// Command Group configuration element.
    /// </summary>
    public sealed class TelnotraDataCommandGroupConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the command group.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = "Oracle.DataAccess.Client", IsRequired = true)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{};'|\\", MinLength = 1, MaxLength = 255)]
        public string Name
        {
            get
            {
                // The validator limits group names to 1 to 255 characters without the listed
                // symbols.
                return this["name"] as string;
            }
            set
            {
                this["name"] = value;
            }
        }

        /// <summary>
        /// Connection String name..
        /// </summary>
        [ConfigurationProperty("connectionString", DefaultValue = "", IsRequired = false)]
        [StringValidator(InvalidCharacters = "~!@#$%^&*()[]{};'|\\")]
        public string ConnectionString
        {
            get
            {
                // Defaults to empty. Unlike the provider attribute of the same XML name, this one
                // also rejects parentheses, brackets, semicolons and quotes.
                return this["connectionString"] as string;
            }
            set
            {
                this["connectionString"] = value;
            }
        }
    }
}
