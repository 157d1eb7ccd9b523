/*
 * Maps one news item between a transfer object, a Realm database row and display text. The NewsDTO
 * constructor copies the scalar fields, cleans two text fields and wraps each nested DTO list into
 * Realm child objects. It also takes Filename from an mp4 remote content, then derives
 * CategoryName and CategoryImage from the categories, service id, refined type and transmission
 * type. Each stored property keeps its value in a private field until the object belongs to a
 * Realm; after that, reads and writes go to the store, and RealmHelper.CopyToRealm moves the field
 * values across when the object is added. Read-only properties marked [Ignored] turn Duration and
 * ScheduledStart into display strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsExchangeCommon.Extensions;
using Realms;
using Realms.Weaving;

namespace NewsExchangeCommon.Models.Realm
{
    /// <summary>
    /// [Woven] points Realm at the nested RealmHelper, which creates instances, copies unmanaged
    /// values into the store and reports the primary key. [Preserve] keeps the members from being
    /// stripped by a linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    [Woven(typeof(News.RealmHelper))]
    public class News : RealmObject
    {
        /// <summary>
        /// Region qcodes that send InitCategoryNameAndImage into its regional branch. The test
        /// there is an exact, case-sensitive List.Contains on each category's Qcode. This is an
        /// instance field, so each News holds its own copy.
        /// </summary>
        private List<String> locationQCodes = new List<string>
        {
            "EUROPE",
            "AMERICAS",
            "MIDDLEEAST",
            "ASIAAUSTRALIA",
            "AUSTRALASIA",
            "AFRICA"
        };

        /// <summary>
        /// Backing fields hold each property's value only while the object is unmanaged.
        /// CopyToRealm reads them once when the object is added; after that the getters go to the
        /// store and ignore them.
        /// </summary>
        private string _cdnId;
        private string _state;
        private string _type;
        private int _version;
        private string _guid;
        private string _itemState;
        private string _slug;
        private long _lastUpdate;
        private int _contentCreated;
        private string _serviceId;
        private string _transmissionType;
        private string _refinedTypeQcode;
        private long _duration;
        private string _creator;
        private string _creatorName;
        private string _location;
        private string _language;
        private string _soundType;
        private string _headline;
        private string _shotlist;
        private string _dopesheet;
        private string _dateline;
        private string _restrictions;
        private DateTimeOffset _scheduledStart;
        private Metadata _metadata;
        private long _scheduledStartStamp;
        /// <summary>
        /// The four list fields work differently from the scalar fields. They cache whichever list
        /// the getter produced first: a plain List while unmanaged, or the Realm list once managed.
        /// CopyToRealm must therefore null each one before it touches the managed list.
        /// </summary>
        private IList<MetaScheduled> _schedules;
        private IList<ItemMeta> _itemMetas;
        private IList<RemoteContent> _remoteContents;
        private IList<Category> _categories;
        private string _categoryImage;
        private string _categoryName;
        private string _filename;

        /// <summary>
        /// Primary key. Unlike the other scalars it is not copied by CopyToRealm.
        /// RealmHelper.TryGetPrimaryKeyValue hands its value to Realm, and on a managed object the
        /// setter writes through SetValueUnique instead of SetValue.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string CdnId
        {
            // Accessor pattern shared by every stored scalar in this class: IsManaged decides
            // whether the value comes from the Realm store through GetValue or from the backing
            // field. The cast on GetValue's result must match the declared property type.
            get
            {
                if (IsManaged) return (string)GetValue(nameof(CdnId));
                return _cdnId;
            }
            set
            {
                // An unmanaged write only updates the field and raises PropertyChanged itself for
                // bound views. The return keeps it from reaching SetValue, because there is no
                // store behind the object yet.
                if (!IsManaged)
                {
                    _cdnId = value;
                    RaisePropertyChanged(nameof(CdnId));
                    return;
                }
                SetValueUnique(nameof(CdnId), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string State
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(State));
                return _state;
            }
            set
            {
                if (!IsManaged)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                    return;
                }
                SetValue(nameof(State), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Type
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Type));
                return _type;
            }
            set
            {
                if (!IsManaged)
                {
                    _type = value;
                    RaisePropertyChanged(nameof(Type));
                    return;
                }
                SetValue(nameof(Type), value);
            }
        }

        /// <summary>
        /// For numeric properties such as this one, LastUpdate, ContentCreated, Duration and
        /// ScheduledStartStamp, zero counts as the default. CopyToRealm therefore skips writing
        /// them when skipDefaults is set and the value is 0.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public int Version
        {
            get
            {
                if (IsManaged) return (int)GetValue(nameof(Version));
                return _version;
            }
            set
            {
                if (!IsManaged)
                {
                    _version = value;
                    RaisePropertyChanged(nameof(Version));
                    return;
                }
                SetValue(nameof(Version), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Guid
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Guid));
                return _guid;
            }
            set
            {
                if (!IsManaged)
                {
                    _guid = value;
                    RaisePropertyChanged(nameof(Guid));
                    return;
                }
                SetValue(nameof(Guid), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string ItemState
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(ItemState));
                return _itemState;
            }
            set
            {
                if (!IsManaged)
                {
                    _itemState = value;
                    RaisePropertyChanged(nameof(ItemState));
                    return;
                }
                SetValue(nameof(ItemState), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Slug
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Slug));
                return _slug;
            }
            set
            {
                if (!IsManaged)
                {
                    _slug = value;
                    RaisePropertyChanged(nameof(Slug));
                    return;
                }
                SetValue(nameof(Slug), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public long LastUpdate
        {
            get
            {
                if (IsManaged) return (long)GetValue(nameof(LastUpdate));
                return _lastUpdate;
            }
            set
            {
                if (!IsManaged)
                {
                    _lastUpdate = value;
                    RaisePropertyChanged(nameof(LastUpdate));
                    return;
                }
                SetValue(nameof(LastUpdate), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public int ContentCreated
        {
            get
            {
                if (IsManaged) return (int)GetValue(nameof(ContentCreated));
                return _contentCreated;
            }
            set
            {
                if (!IsManaged)
                {
                    _contentCreated = value;
                    RaisePropertyChanged(nameof(ContentCreated));
                    return;
                }
                SetValue(nameof(ContentCreated), value);
            }
        }

        /// <summary>
        /// The value "SPORTS" routes InitCategoryNameAndImage to FindSportMatch even when no
        /// category carries the SPORTS code.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string ServiceId
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(ServiceId));
                return _serviceId;
            }
            set
            {
                if (!IsManaged)
                {
                    _serviceId = value;
                    RaisePropertyChanged(nameof(ServiceId));
                    return;
                }
                SetValue(nameof(ServiceId), value);
            }
        }

        /// <summary>
        /// Checked against TransmissionType.LiveTransmissions at the end of
        /// InitCategoryNameAndImage. A live value replaces whatever category image was chosen.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string TransmissionType
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(TransmissionType));
                return _transmissionType;
            }
            set
            {
                if (!IsManaged)
                {
                    _transmissionType = value;
                    RaisePropertyChanged(nameof(TransmissionType));
                    return;
                }
                SetValue(nameof(TransmissionType), value);
            }
        }

        /// <summary>
        /// Read by FindSportMatch to pick the sport icon and label. The comparison is exact and
        /// case-sensitive.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string RefinedTypeQcode
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(RefinedTypeQcode));
                return _refinedTypeQcode;
            }
            set
            {
                if (!IsManaged)
                {
                    _refinedTypeQcode = value;
                    RaisePropertyChanged(nameof(RefinedTypeQcode));
                    return;
                }
                SetValue(nameof(RefinedTypeQcode), value);
            }
        }

        /// <summary>
        /// Counted in seconds by DurationString, which splits it with % 60 and / 60.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public long Duration
        {
            get
            {
                if (IsManaged) return (long)GetValue(nameof(Duration));
                return _duration;
            }
            set
            {
                if (!IsManaged)
                {
                    _duration = value;
                    RaisePropertyChanged(nameof(Duration));
                    return;
                }
                SetValue(nameof(Duration), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Creator
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Creator));
                return _creator;
            }
            set
            {
                if (!IsManaged)
                {
                    _creator = value;
                    RaisePropertyChanged(nameof(Creator));
                    return;
                }
                SetValue(nameof(Creator), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string CreatorName
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(CreatorName));
                return _creatorName;
            }
            set
            {
                if (!IsManaged)
                {
                    _creatorName = value;
                    RaisePropertyChanged(nameof(CreatorName));
                    return;
                }
                SetValue(nameof(CreatorName), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Location
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Location));
                return _location;
            }
            set
            {
                if (!IsManaged)
                {
                    _location = value;
                    RaisePropertyChanged(nameof(Location));
                    return;
                }
                SetValue(nameof(Location), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Language
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Language));
                return _language;
            }
            set
            {
                if (!IsManaged)
                {
                    _language = value;
                    RaisePropertyChanged(nameof(Language));
                    return;
                }
                SetValue(nameof(Language), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string SoundType
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(SoundType));
                return _soundType;
            }
            set
            {
                if (!IsManaged)
                {
                    _soundType = value;
                    RaisePropertyChanged(nameof(SoundType));
                    return;
                }
                SetValue(nameof(SoundType), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Headline
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Headline));
                return _headline;
            }
            set
            {
                if (!IsManaged)
                {
                    _headline = value;
                    RaisePropertyChanged(nameof(Headline));
                    return;
                }
                SetValue(nameof(Headline), value);
            }
        }

        /// <summary>
        /// The DTO constructor stores this with "&lt;/br&gt;" and "&lt;br/&gt;" removed and with
        /// null turned into an empty string. Dopesheet gets the same treatment.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Shotlist
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Shotlist));
                return _shotlist;
            }
            set
            {
                if (!IsManaged)
                {
                    _shotlist = value;
                    RaisePropertyChanged(nameof(Shotlist));
                    return;
                }
                SetValue(nameof(Shotlist), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Dopesheet
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Dopesheet));
                return _dopesheet;
            }
            set
            {
                if (!IsManaged)
                {
                    _dopesheet = value;
                    RaisePropertyChanged(nameof(Dopesheet));
                    return;
                }
                SetValue(nameof(Dopesheet), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Dateline
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Dateline));
                return _dateline;
            }
            set
            {
                if (!IsManaged)
                {
                    _dateline = value;
                    RaisePropertyChanged(nameof(Dateline));
                    return;
                }
                SetValue(nameof(Dateline), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string Restrictions
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Restrictions));
                return _restrictions;
            }
            set
            {
                if (!IsManaged)
                {
                    _restrictions = value;
                    RaisePropertyChanged(nameof(Restrictions));
                    return;
                }
                SetValue(nameof(Restrictions), value);
            }
        }

        /// <summary>
        /// Source for every Pretty* string. CopyToRealm writes it without the skipDefaults test
        /// that guards the other scalars, so even a default value is stored.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public DateTimeOffset ScheduledStart
        {
            get
            {
                if (IsManaged) return (DateTimeOffset)GetValue(nameof(ScheduledStart));
                return _scheduledStart;
            }
            set
            {
                if (!IsManaged)
                {
                    _scheduledStart = value;
                    RaisePropertyChanged(nameof(ScheduledStart));
                    return;
                }
                SetValue(nameof(ScheduledStart), value);
            }
        }

        /// <summary>
        /// A related Realm object. CopyToRealm adds it to the Realm before linking it here.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public Metadata Metadata
        {
            get
            {
                if (IsManaged) return (Metadata)GetValue(nameof(Metadata));
                return _metadata;
            }
            set
            {
                if (!IsManaged)
                {
                    _metadata = value;
                    RaisePropertyChanged(nameof(Metadata));
                    return;
                }
                SetValue(nameof(Metadata), value);
            }
        }

        /// <summary>
        /// Copied from the DTO alongside ScheduledStart. The display strings here use
        /// ScheduledStart only.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public long ScheduledStartStamp
        {
            get
            {
                if (IsManaged) return (long)GetValue(nameof(ScheduledStartStamp));
                return _scheduledStartStamp;
            }
            set
            {
                if (!IsManaged)
                {
                    _scheduledStartStamp = value;
                    RaisePropertyChanged(nameof(ScheduledStartStamp));
                    return;
                }
                SetValue(nameof(ScheduledStartStamp), value);
            }
        }

        /// <summary>
        /// List properties have no setter, so callers add to and clear the list returned here. The
        /// first read caches a new plain List when unmanaged, or the Realm-backed list when
        /// managed; later reads return that same instance.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public IList<MetaScheduled> Schedules
        {
            get
            {
                if (_schedules == null)
                {
                    _schedules = IsManaged ? GetListValue<MetaScheduled>(nameof(Schedules)) : new List<MetaScheduled>();
                }
                return _schedules;
            }
        }

        [Preserve]
        [WovenProperty]
        public IList<ItemMeta> ItemMetas
        {
            get
            {
                if (_itemMetas == null)
                {
                    _itemMetas = IsManaged ? GetListValue<ItemMeta>(nameof(ItemMetas)) : new List<ItemMeta>();
                }
                return _itemMetas;
            }
        }

        /// <summary>
        /// The DTO constructor scans these as it adds them and sets Filename from any mp4 entry.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public IList<RemoteContent> RemoteContents
        {
            get
            {
                if (_remoteContents == null)
                {
                    _remoteContents = IsManaged ? GetListValue<RemoteContent>(nameof(RemoteContents)) : new List<RemoteContent>();
                }
                return _remoteContents;
            }
        }

        /// <summary>
        /// Drives InitCategoryNameAndImage and LastCategory, and element order matters. The
        /// fallback category name comes from the first element, and LastCategory reads the last.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public IList<Category> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = IsManaged ? GetListValue<Category>(nameof(Categories)) : new List<Category>();
                }
                return _categories;
            }
        }

        /// <summary>
        /// Image key set only by InitCategoryNameAndImage and FindSportMatch. Branches that set
        /// just the name leave whatever image was already here.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string CategoryImage
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(CategoryImage));
                return _categoryImage;
            }
            set
            {
                if (!IsManaged)
                {
                    _categoryImage = value;
                    RaisePropertyChanged(nameof(CategoryImage));
                    return;
                }
                SetValue(nameof(CategoryImage), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string CategoryName
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(CategoryName));
                return _categoryName;
            }
            set
            {
                if (!IsManaged)
                {
                    _categoryName = value;
                    RaisePropertyChanged(nameof(CategoryName));
                    return;
                }
                SetValue(nameof(CategoryName), value);
            }
        }

        /// <summary>
        /// Set in the DTO constructor from the href of an mp4 remote content, with "mediaFolder/"
        /// removed.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Filename
        {
            get
            {
                if (IsManaged) return (string)GetValue(nameof(Filename));
                return _filename;
            }
            set
            {
                if (!IsManaged)
                {
                    _filename = value;
                    RaisePropertyChanged(nameof(Filename));
                    return;
                }
                SetValue(nameof(Filename), value);
            }
        }

        /// <summary>
        /// The last element of Categories. When the list is empty or its last entry is null, it
        /// returns a new, unstored Category rather than null.
        /// </summary>
        [Ignored]
        public Category LastCategory { 
            get
            {
                // The placeholder is a fresh object on every call, so changes made to it are not
                // kept. Its Qcode is an empty string, not null.
                if(Categories != null && Categories.LastOrDefault() != null) return Categories.LastOrDefault();
                else return new Category {Qcode = "" };
            }
        }

        /// <summary>
        /// PrettyDateTime depends on the clock as well as on stored values, so no setter raises its
        /// change. Callers invoke this method to make bound views re-read it as time passes.
        /// </summary>
        public void NotifyDateChanged()
        {
            RaisePropertyChanged(nameof(PrettyDateTime));
        }

        /// <summary>
        /// Picks a label and image key; the first matching branch wins, in the order graphic,
        /// sports, look, feature, science, business, culture, regions, then fallback. Example:
        /// categories GRAPHIC and SPORTS give "Graphic content" with "typeGraphic", while SPORTS
        /// alone goes to FindSportMatch. Branches that set only CategoryName leave CategoryImage
        /// unchanged. With no categories and no SPORTS service, the chain sets nothing. The live
        /// check after the chain can replace the image but never the name.
        /// </summary>
        public void InitCategoryNameAndImage()
        {
            if (Categories.ContainsQCodes("GRAPHIC"))
            {
                CategoryImage = "typeGraphic";
                CategoryName = "Graphic content";
            }
            else if ("SPORTS".Equals(ServiceId) || Categories.ContainsQCodes("SPORTS"))
            {
                // ServiceId "SPORTS" alone is enough to reach this call. The sport label then
                // comes from RefinedTypeQcode, not from the categories.
                FindSportMatch();
            }
            else if (Categories.ContainsQCodes("LOOK AT THIS!") || Categories.ContainsQCodes("LOOK"))
            {
                CategoryName = "LOOK AT THIS!";
            }
            else if (Categories.ContainsQCodes("Feature"))
            {
                CategoryName = "FEATURE";
            }
            else if (Categories.ContainsQCodes("Science"))
            {
                CategoryImage = "typeScience";
                CategoryName = "SCIENCE";
            }
            else if (Categories.ContainsQCodes("Business"))
            {
                CategoryImage = "typeBusiness";
                CategoryName = "BUSINESS AND ECONOMY";
            }
            else if (Categories.ContainsQCodes("Culture"))
            {
                CategoryImage = "typeEntertainment";
                CategoryName = "CULTURE AND ENTERTAINMENT";
            }
            else if(Categories.Any(cat => locationQCodes.Contains(cat.Qcode)))
            {
                CategoryImage = "typeRegional";
                // The inner checks run in a fixed order, so an item tagged both EUROPE and AFRICA
                // is labelled EUROPE. ASIAAUSTRALIA and AUSTRALASIA share the ASIA-PACIFIC label.
                // Every path through this block keeps the typeRegional image.
                if (Categories.ContainsQCodes("EUROPE"))
                {
                    CategoryName = "EUROPE";
                }
                else if (Categories.ContainsQCodes("AMERICAS"))
                {
                    CategoryName = "AMERICAS";
                }
                else if (Categories.ContainsQCodes("MIDDLEEAST"))
                {
                    CategoryName = "MIDDLE EAST";
                }
                else if (Categories.ContainsQCodes("ASIAAUSTRALIA") || Categories.ContainsQCodes("AUSTRALASIA"))
                {
                    CategoryName = "ASIA-PACIFIC";
                }
                else if (Categories.ContainsQCodes("AFRICA"))
                {
                    CategoryName = "AFRICA";
                }
                else
                {
                    // Reached only when the Contains test above matched but none of the
                    // ContainsQCodes checks did.
                    CategoryName = "REGIONS";
                }
            }
            else
            {
                // Fallback: the raw Qcode of the first category becomes the label. For example, a
                // single category "POLITICS" gives CategoryName "POLITICS" and leaves the image
                // unchanged. An empty list sets nothing.
                var firstCategory = Categories.FirstOrDefault();
                if (firstCategory != null)
                {
                    CategoryName = firstCategory.Qcode;
                }
            }      
            // The type name is written in full because, inside this class, TransmissionType means
            // the string property, not the type that holds LiveTransmissions. Because this runs
            // after the chain, live items show typeLive over any category image; for example, a
            // live football item is named "FOOTBALL" with image "typeLive".
            if (Models.Realm.TransmissionType.LiveTransmissions.Contains(TransmissionType))
            {
                CategoryImage = "typeLive";
            }
            
        }

        /// <summary>
        /// Maps RefinedTypeQcode to a sport icon and label using exact, case-sensitive
        /// string.Equals. Calling Equals on the literal keeps a null RefinedTypeQcode from
        /// throwing; the null simply matches no branch.
        /// </summary>
        private void FindSportMatch()
        {
            CategoryImage = "typeSport";
            // image by category and refined type
            if ("FOOTBALL".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportSoccer";
                CategoryName = "FOOTBALL";
            }
            else if ("RUGBY".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportFoot";
                CategoryName = "RUGBY";                
            }
            else if ("TENNIS".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportTennis";
                CategoryName = "TENNIS";
            }
            else if ("BASKETBALL".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportBasket";
                CategoryName = "BASKETBALL";
            }
            else if ("ATLETISM".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportRunning";
                CategoryName = "ATLETISM";
            }
            else if ("CYCLING".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportCycling";
                CategoryName = "CYCLING";
            } 
            else if ("SWIMMING".Equals(RefinedTypeQcode))
            {
                CategoryImage = "sportSwimming";
                CategoryName = "SWIMMING";
            } else
            {
                CategoryImage = "typeSport";
                // Unlisted sports use their code as the label with underscores turned into spaces,
                // so "ICE_HOCKEY" becomes "ICE HOCKEY". A null, empty or whitespace-only code
                // falls back to "SPORTS".
                if (!string.IsNullOrWhiteSpace(RefinedTypeQcode))
                {
                    CategoryName = RefinedTypeQcode.Replace("_", " ");
                }
                else
                {
                    CategoryName = "SPORTS";

                }
            }
        }

        /// <summary>
        /// Also used by RealmHelper.CreateInstance. It runs before any property is set, so the
        /// category fields are computed from an empty object. The plain list that computation
        /// cached is dropped, so a stored item read back reads its stored categories.
        /// </summary>
        [Preserve(AllMembers = true)]
        public News()
        {
            InitCategoryNameAndImage();
            _categories = null;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so the category fields are
        /// computed only once, at the end, from the filled-in object. The object stays unmanaged
        /// throughout, so each setter below only fills a backing field and raises PropertyChanged.
        /// </summary>
        public News(NewsDTO dto)
        {
            this.State = dto.state;
            this.Type = dto.type;
            this.CdnId = dto.cdnId;
            this.Version = dto.version;
            this.Guid = dto.guid;
            this.ItemState = dto.itemState;
            this.Slug = dto.slug;
            this.LastUpdate = dto.lastUpdate;
            this.ContentCreated = dto.contentCreated;
            this.ServiceId = dto.serviceId;
            this.TransmissionType = dto.transmissionType;
            this.RefinedTypeQcode = dto.refinedTypeQcode;
            this.Duration = dto.duration;
            this.Creator = dto.creator;
            this.CreatorName = dto.creatorName;
            this.Location = dto.location;
            this.Language = dto.language;
            this.SoundType = dto.soundType;
            this.Headline = dto.headline;
            // Shotlist and Dopesheet are cleaned through ParseHtmlToDisplay; every other string is
            // copied as it is.
            this.Shotlist = ParseHtmlToDisplay(dto.shotlist);
            this.Dopesheet = ParseHtmlToDisplay(dto.dopesheet);
            this.Dateline = dto.dateline;
            this.Restrictions = dto.restrictions;
            this.ScheduledStart = dto.scheduledStart;
            // Always builds a Metadata from dto.metadata, so Metadata is never left null by this
            // constructor.
            this.Metadata = new Metadata(dto.metadata);
            this.ScheduledStartStamp = dto.scheduledStartStamp;
            // Each nested DTO list is wrapped element by element into its Realm type and appended
            // to the lazily created plain list. Enumerable.Select throws ArgumentNullException if
            // a DTO list is null.
            dto.schedules.Select(d => new MetaScheduled(d)).ToList().ForEach(obj => this.Schedules.Add(obj));
            dto.itemMetas.Select(d => new ItemMeta(d)).ToList().ForEach(obj => this.ItemMetas.Add(obj));
            dto.remoteContents.Select(d => new RemoteContent(d)).ToList().ForEach(obj =>
            {
                this.RemoteContents.Add(obj);
                // Each mp4 entry overwrites Filename, so with two mp4 contents the last one wins,
                // and with none Filename stays null. Example: href "mediaFolder/clip.mp4" gives
                // "clip.mp4". Replace removes every occurrence of the prefix, not just a leading
                // one.
                if ("video/mp4".Equals(obj.ContentType))
                {
                    Filename = obj.Href.Replace("mediaFolder/", string.Empty);
                }
            });
            dto.categories.Select(d => new Category(d)).ToList().ForEach(obj => this.Categories.Add(obj));
            // Must run after every assignment above, because it reads Categories, ServiceId,
            // RefinedTypeQcode and TransmissionType.
            InitCategoryNameAndImage();
        }

        /// <summary>
        /// Turns null into an empty string and deletes the exact tags "&lt;/br&gt;" and
        /// "&lt;br/&gt;" without putting anything in their place, so the text on either side is
        /// joined. Variants such as "&lt;br&gt;" or "&lt;br /&gt;" are left in.
        /// </summary>
        private string ParseHtmlToDisplay(string htmlString)
        {
            if (htmlString == null) return "";
            htmlString = htmlString.Replace("</br>", "");
            htmlString = htmlString.Replace("<br/>", "");
            return htmlString;
        }

        [Ignored]
        public String DurationString
        {
            get
            {
                // Treats Duration as seconds and formats it as minutes'seconds" with two-digit
                // padding. Example: 125 gives seconds 5 and minutes 2, so "02'05\"". 45 goes
                // through the else branch and gives "00'45\"". 6000 gives "100'00\"" because the
                // padding is only a minimum width.
                var seconds = Duration % 60;
                var minutes = Duration / 60;

                if(minutes > 0) 
                {
                    return string.Format("{0:00}'{1:00}\"", minutes, seconds);
                }
                else
                {
                    return string.Format("00'{0:00}\"", seconds);
                }
            }
        }

        [Ignored]
        public String PrettyDateTime
        {
            get
            {
                // Subtracting DateTimeOffset values compares instants, so ScheduledStart's stored
                // offset does not shift the result, and a positive difference means the start is
                // in the past. Examples: 30 hours ago has Days 1, giving "yesterday". 50 hours ago
                // gives "2 days ago". 3 h 20 min gives "3h 20m ago", and 45 min gives "45m ago".
                var diffPast = new DateTimeOffset(DateTime.Now) - ScheduledStart;

                if (diffPast.TotalSeconds > 0)
                {
                    if (diffPast.Days == 1)
                    {
                        return "yesterday";
                    }
                    else if (diffPast.Days > 1)
                    {
                        return string.Format("{0} days ago", diffPast.Days);
                    }
                    else if (diffPast.Hours > 0)
                    {
                        return string.Format("{0}h {1}m ago", diffPast.Hours, diffPast.Minutes);
                    }
                    else
                    {
                        return string.Format("{0}m ago", diffPast.Minutes);
                    }
                }
                else
                {
                    // A zero or negative past difference lands here, so a start at this exact
                    // moment reads "in 0m". Examples: 26 hours ahead gives "tomorrow", and 90
                    // minutes ahead gives "in 1h 30m".
                    var diffFuture = ScheduledStart - new DateTimeOffset(DateTime.Now);
                    if (diffFuture.Days == 1)
                    {                        
                        return "tomorrow";
                    }
                    else if (diffFuture.Days > 1)
                    {                        
                        return string.Format("in {0} days", diffFuture.Days);
                    }
                    else if (diffFuture.Hours > 0)
                    {
                        return string.Format("in {0}h {1}m", diffFuture.Hours, diffFuture.Minutes);
                    }
                    else
                    {
                        return string.Format("in {0}m", diffFuture.Minutes);
                    }
                }
            }
        }

        [Ignored]
        public String PrettyDateTimeSecondary
        {
            get
            {
                // Formats with ScheduledStart's own offset rather than converting to local time.
                // The pattern is two-digit day, month and year separated by dots, then the 24-hour
                // hour without a leading zero and two-digit minutes.
                return string.Format("{0:dd.MM.yy H:mm}", ScheduledStart);
            }
        }

        [Ignored]
        public String PrettyDate
        {
            get
            {
                // The date part of the same pattern used by PrettyDateTimeSecondary, also in
                // ScheduledStart's own offset.
                return string.Format("{0:dd.MM.yy}", ScheduledStart);
            }
        }

        /// <summary>
        /// Realm's bridge for this class. It creates empty instances when stored rows are read,
        /// copies unmanaged field values into a newly managed object, and supplies the primary key.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObjectBase CreateInstance() => new News();

            [Preserve]
            public void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Runs once the object has become managed, so each setter below now writes to the
                // store while the underscore fields still hold the values set before adding. With
                // skipDefaults true, null strings and zero numbers are not written, leaving what
                // the stored row already has. With skipDefaults false, every field is written.
                var typedInstance = (News)instance;
                if (!skipDefaults || typedInstance._state != null) { typedInstance.State = typedInstance._state; }
                if (!skipDefaults || typedInstance._type != null) { typedInstance.Type = typedInstance._type; }
                if (!skipDefaults || typedInstance._version != 0) { typedInstance.Version = typedInstance._version; }
                if (!skipDefaults || typedInstance._guid != null) { typedInstance.Guid = typedInstance._guid; }
                if (!skipDefaults || typedInstance._itemState != null) { typedInstance.ItemState = typedInstance._itemState; }
                if (!skipDefaults || typedInstance._slug != null) { typedInstance.Slug = typedInstance._slug; }
                if (!skipDefaults || typedInstance._lastUpdate != 0L) { typedInstance.LastUpdate = typedInstance._lastUpdate; }
                if (!skipDefaults || typedInstance._contentCreated != 0) { typedInstance.ContentCreated = typedInstance._contentCreated; }
                if (!skipDefaults || typedInstance._serviceId != null) { typedInstance.ServiceId = typedInstance._serviceId; }
                if (!skipDefaults || typedInstance._transmissionType != null) { typedInstance.TransmissionType = typedInstance._transmissionType; }
                if (!skipDefaults || typedInstance._refinedTypeQcode != null) { typedInstance.RefinedTypeQcode = typedInstance._refinedTypeQcode; }
                if (!skipDefaults || typedInstance._duration != 0L) { typedInstance.Duration = typedInstance._duration; }
                if (!skipDefaults || typedInstance._creator != null) { typedInstance.Creator = typedInstance._creator; }
                if (!skipDefaults || typedInstance._creatorName != null) { typedInstance.CreatorName = typedInstance._creatorName; }
                if (!skipDefaults || typedInstance._location != null) { typedInstance.Location = typedInstance._location; }
                if (!skipDefaults || typedInstance._language != null) { typedInstance.Language = typedInstance._language; }
                if (!skipDefaults || typedInstance._soundType != null) { typedInstance.SoundType = typedInstance._soundType; }
                if (!skipDefaults || typedInstance._headline != null) { typedInstance.Headline = typedInstance._headline; }
                if (!skipDefaults || typedInstance._shotlist != null) { typedInstance.Shotlist = typedInstance._shotlist; }
                if (!skipDefaults || typedInstance._dopesheet != null) { typedInstance.Dopesheet = typedInstance._dopesheet; }
                if (!skipDefaults || typedInstance._dateline != null) { typedInstance.Dateline = typedInstance._dateline; }
                if (!skipDefaults || typedInstance._restrictions != null) { typedInstance.Restrictions = typedInstance._restrictions; }
                // Written with no skipDefaults test, so even an unset ScheduledStart is stored.
                typedInstance.ScheduledStart = typedInstance._scheduledStart;
                var metadataValue = typedInstance._metadata;
                // The linked Metadata is added to the Realm first, honouring update, and only then
                // assigned. A null field writes a null link.
                if (metadataValue != null)
                {
                    typedInstance.Realm.Add(metadataValue, update);
                }
                typedInstance.Metadata = metadataValue;
                if (!skipDefaults || typedInstance._scheduledStartStamp != 0L) { typedInstance.ScheduledStartStamp = typedInstance._scheduledStartStamp; }
                // The category label and image computed while unmanaged are stored as they are,
                // not recomputed.
                if (!skipDefaults || typedInstance._categoryImage != null) { typedInstance.CategoryImage = typedInstance._categoryImage; }
                if (!skipDefaults || typedInstance._categoryName != null) { typedInstance.CategoryName = typedInstance._categoryName; }
                if (!skipDefaults || typedInstance._filename != null) { typedInstance.Filename = typedInstance._filename; }
                // The same sequence repeats for each of the four lists. The field is nulled before
                // the property is read so that the getter fetches the managed list. If the plain
                // list were still cached, Schedules would return that same list, and the loop
                // would keep appending to the list it is walking and never reach its end.
                if (!skipDefaults || typedInstance._schedules != null)
                {
                    var items = typedInstance._schedules;
                    typedInstance._schedules = null;
                    // Without skipDefaults the stored list is emptied first, so it ends up holding
                    // exactly the copied items. With skipDefaults the items are appended to
                    // whatever the stored list already holds.
                    if (!skipDefaults)
                    {
                        typedInstance.Schedules.Clear();
                    }
                    if (items != null)
                    {
                        for (var i = 0; i < items.Count; i++)
                        {
                            // Each element is added to the Realm, honouring update, before it is
                            // linked into the managed list.
                            typedInstance.Realm.Add(items[i], update);
                            typedInstance.Schedules.Add(items[i]);
                        }
                    }
                }
                if (!skipDefaults || typedInstance._itemMetas != null)
                {
                    var items = typedInstance._itemMetas;
                    typedInstance._itemMetas = null;
                    if (!skipDefaults)
                    {
                        typedInstance.ItemMetas.Clear();
                    }
                    if (items != null)
                    {
                        for (var i = 0; i < items.Count; i++)
                        {
                            typedInstance.Realm.Add(items[i], update);
                            typedInstance.ItemMetas.Add(items[i]);
                        }
                    }
                }
                if (!skipDefaults || typedInstance._remoteContents != null)
                {
                    var items = typedInstance._remoteContents;
                    typedInstance._remoteContents = null;
                    if (!skipDefaults)
                    {
                        typedInstance.RemoteContents.Clear();
                    }
                    if (items != null)
                    {
                        for (var i = 0; i < items.Count; i++)
                        {
                            typedInstance.Realm.Add(items[i], update);
                            typedInstance.RemoteContents.Add(items[i]);
                        }
                    }
                }
                if (!skipDefaults || typedInstance._categories != null)
                {
                    var items = typedInstance._categories;
                    typedInstance._categories = null;
                    if (!skipDefaults)
                    {
                        typedInstance.Categories.Clear();
                    }
                    if (items != null)
                    {
                        for (var i = 0; i < items.Count; i++)
                        {
                            typedInstance.Realm.Add(items[i], update);
                            typedInstance.Categories.Add(items[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Always returns true and reports CdnId as the key, even when CdnId is null.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (News)instance;
                value = typedInstance.CdnId;
                return true;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
