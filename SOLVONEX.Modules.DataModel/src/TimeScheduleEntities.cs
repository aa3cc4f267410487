/*
 * Entity Framework Core context with one DbSet per table or view of the time scheduling model.
 * OnModelCreating configures what the attributes do not: store defaults, fixed-length columns,
 * keys that the application assigns, triggers, views, foreign key constraint names and delete
 * behavior. The context is built either from injected DbContextOptions or from a raw connection
 * string; in the second case OnConfiguring sets up SQL Server at compatibility level 120. The
 * fluent configuration here and the InverseProperty and ForeignKey attributes on the entities
 * describe the same links from both ends, so a navigation renamed in one place must also be
 * renamed in the other.
 */
using System;
using Microsoft.EntityFrameworkCore;
namespace SOLVONEX.Modules.DataModel;

/// <summary>
/// Derives from DbContext, so an instance tracks the entities it loads and must not be shared
/// across threads. Create one per unit of work.
/// </summary>
public class TimeScheduleEntities : DbContext
{
    /// <summary>
    /// Set only by the connection string constructor. It stays null with the options constructor,
    /// which makes OnConfiguring skip its SQL Server setup.
    /// </summary>
    private readonly string _connectionString;

    /// <summary>
    /// Used when the caller or a DI container supplies options. Once those options name a provider,
    /// OnConfiguring sees IsConfigured and adds nothing.
    /// </summary>
    public TimeScheduleEntities(DbContextOptions<TimeScheduleEntities> options)
        : base(options)
    {
    }

    /// <summary>
    /// Mapped to a database view in OnModelCreating, so queries read the BugView view instead of a
    /// table.
    /// </summary>
    public virtual DbSet<BugView> BugView { get; set; }

    /// <summary>
    /// Addresses. The configuration below gives H_Created and IsActive store defaults and links
    /// each address to its type, federal state and nation.
    /// </summary>
    public virtual DbSet<COM_Addresses> COM_Addresses { get; set; }

    /// <summary>Unternehmen</summary>
    public virtual DbSet<C_Companies> C_Companies { get; set; }

    /// <summary>Verknüpft Firma und Adressinformationen</summary>
    public virtual DbSet<C_Company_Addresses> C_Company_Addresses { get; set; }

    /// <summary>Verknüpft Firma/Objekt und Adressen</summary>
    public virtual DbSet<C_Object_Addresses> C_Object_Addresses { get; set; }

    /// <summary>Stammdaten für Objekten</summary>
    public virtual DbSet<C_Objects> C_Objects { get; set; }

    /// <summary>korrespondierende Tätigkeitsarten je Objekt</summary>
    public virtual DbSet<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; }

    /// <summary>Stammdaten für Objekt abweichende Feiertage</summary>
    public virtual DbSet<C_Objects_SpecialHolidays> C_Objects_SpecialHolidays { get; set; }

    /// <summary>Stammdaten für Arbeitszonen</summary>
    public virtual DbSet<C_WorkZones> C_WorkZones { get; set; }

    /// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
    public virtual DbSet<E_EmployeeFactors> E_EmployeeFactors { get; set; }

    /// <summary>Medien für Mitarbeiter</summary>
    public virtual DbSet<E_EmployeeFileContents> E_EmployeeFileContents { get; set; }

    /// <summary>Medien für Mitarbeiter</summary>
    public virtual DbSet<E_EmployeeFiles> E_EmployeeFiles { get; set; }

    /// <summary>Urlaubsanspruchsberechnung</summary>
    public virtual DbSet<E_EmployeeLeaveEntitlements> E_EmployeeLeaveEntitlements { get; set; }

    /// <summary>Urlaubsgewährung</summary>
    public virtual DbSet<E_EmployeeLeaves> E_EmployeeLeaves { get; set; }

    /// <summary>Monatliche Abrechnungsergebnisse für Mitarbeiter</summary>
    public virtual DbSet<E_EmployeeMonthlyBills> E_EmployeeMonthlyBills { get; set; }

    /// <summary>Stammdaten für Mitarbeiter</summary>
    public virtual DbSet<E_Employees> E_Employees { get; set; }

    /// <summary>
    /// DbSets for the H_ audit types. The only configuration they get below is a fixed-length
    /// AuditType, and the triggers with matching names are declared on the base tables.
    /// </summary>
    public virtual DbSet<H_C_Companies> H_C_Companies { get; set; }

    public virtual DbSet<H_C_Objects> H_C_Objects { get; set; }

    public virtual DbSet<H_C_WorkZones> H_C_WorkZones { get; set; }

    public virtual DbSet<H_E_Employees> H_E_Employees { get; set; }

    public virtual DbSet<H_SYS_BugReport> H_SYS_BugReport { get; set; }

    public virtual DbSet<H_S_CraftTypes> H_S_CraftTypes { get; set; }

    public virtual DbSet<H_S_DayAdditionDetails> H_S_DayAdditionDetails { get; set; }

    public virtual DbSet<H_S_DaySchedules> H_S_DaySchedules { get; set; }

    public virtual DbSet<H_S_MonthSchedules> H_S_MonthSchedules { get; set; }

    public virtual DbSet<H_S_WeekDaySchedules> H_S_WeekDaySchedules { get; set; }

    public virtual DbSet<H_S_ZoneSchedules> H_S_ZoneSchedules { get; set; }

    public virtual DbSet<H_U_Users> H_U_Users { get; set; }

    /// <summary>interne Nachrichten</summary>
    public virtual DbSet<MES_Messages> MES_Messages { get; set; }

    /// <summary>Unternehmen, Objekte, Benutzer die Nachrichten erhalten</summary>
    public virtual DbSet<MES_Recipients> MES_Recipients { get; set; }

    /// <summary>Verknüpfung von Bugs</summary>
    public virtual DbSet<SYS_BugComments> SYS_BugComments { get; set; }

    /// <summary>Fehlerberichte</summary>
    public virtual DbSet<SYS_BugReport> SYS_BugReport { get; set; }

    /// <summary>Einstellungen zur Aktivierung neuer Funktionen</summary>
    public virtual DbSet<SYS_FeatureFlags> SYS_FeatureFlags { get; set; }

    /// <summary>Logtabelle über einzelne Prozesse</summary>
    public virtual DbSet<SYS_Logs> SYS_Logs { get; set; }

    /// <summary>Logtabelle über versendete Mails</summary>
    public virtual DbSet<SYS_MailLogs> SYS_MailLogs { get; set; }

    /// <summary>Systemeinstellungen</summary>
    public virtual DbSet<SYS_Settings> SYS_Settings { get; set; }

    /// <summary>Versionsverwaltung</summary>
    public virtual DbSet<SYS_VersionLog> SYS_VersionLog { get; set; }

    /// <summary>Tätigkeitsarten</summary>
    public virtual DbSet<S_CraftTypes> S_CraftTypes { get; set; }

    /// <summary>Tagesgenaue Daten, Einzelzeitangabe</summary>
    public virtual DbSet<S_DayAdditionDetails> S_DayAdditionDetails { get; set; }

    /// <summary>Tagesgenaue Daten, Einzelzeitangabe</summary>
    public virtual DbSet<S_DaySchedules> S_DaySchedules { get; set; }

    /// <summary>
    /// Flat charge limits per employee and day. Only H_Created gets a store default below, and no
    /// relationship is configured here for E_EmployeeID.
    /// </summary>
    public virtual DbSet<S_EmployeeFlatChargeLimits> S_EmployeeFlatChargeLimits { get; set; }

    /// <summary>Arbeitszeitplanung</summary>
    public virtual DbSet<S_MonthSchedules> S_MonthSchedules { get; set; }

    /// <summary>Arbeitszeitplanung je Wochentag und Mitarbeiter</summary>
    public virtual DbSet<S_WeekDaySchedules> S_WeekDaySchedules { get; set; }

    /// <summary>gespeicherte monatliche Abrechnungswerte für Einzelzeiten</summary>
    public virtual DbSet<S_ZoneScheduleBills> S_ZoneScheduleBills { get; set; }

    /// <summary>Abrechungsergebnisse je Sachbearbeiter und Bereich und Monat</summary>
    public virtual DbSet<S_ZoneScheduleSumCorrections> S_ZoneScheduleSumCorrections { get; set; }

    /// <summary>Arbeitszeitplanung je Mitarbeiter</summary>
    public virtual DbSet<S_ZoneSchedules> S_ZoneSchedules { get; set; }

    /// <summary>Adresstypen</summary>
    public virtual DbSet<TY_COM_AddressTypes> TY_COM_AddressTypes { get; set; }

    /// <summary>Bundesländer Deutschlands (VAR_TypeValue)</summary>
    public virtual DbSet<TY_COM_FederalStates> TY_COM_FederalStates { get; set; }

    /// <summary>Staaten der Erde</summary>
    public virtual DbSet<TY_COM_Nations> TY_COM_Nations { get; set; }

    /// <summary>gesetzliche Feiertage je Bundesland</summary>
    public virtual DbSet<TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; set; }

    /// <summary>Mandanten</summary>
    public virtual DbSet<TY_COM_WorkUnits> TY_COM_WorkUnits { get; set; }

    /// <summary>Dokumenttypen für Mitarbeiter</summary>
    public virtual DbSet<TY_E_EmployeeFileTypes> TY_E_EmployeeFileTypes { get; set; }

    /// <summary>Eingabemuster für Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
    public virtual DbSet<TY_E_FactorInputTypes> TY_E_FactorInputTypes { get; set; }

    /// <summary>Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
    public virtual DbSet<TY_E_FactorTypes> TY_E_FactorTypes { get; set; }

    /// <summary>Nachrichtenempfängerstatus</summary>
    public virtual DbSet<TY_MES_MessageStates> TY_MES_MessageStates { get; set; }

    /// <summary>Prioritäten von Fehlerberichten</summary>
    public virtual DbSet<TY_SYS_BugPriorities> TY_SYS_BugPriorities { get; set; }

    /// <summary>Status von Fehlerberichten</summary>
    public virtual DbSet<TY_SYS_BugStates> TY_SYS_BugStates { get; set; }

    /// <summary>Steuerklasse oder Pauschalbesteuerung</summary>
    public virtual DbSet<TY_S_EmployeeTaxTypes> TY_S_EmployeeTaxTypes { get; set; }

    /// <summary>Zusatzlohnarten</summary>
    public virtual DbSet<TY_S_ExportSpecialWageTypes> TY_S_ExportSpecialWageTypes { get; set; }

    /// <summary>Abnormitätskennung</summary>
    public virtual DbSet<TY_S_HoursRealDeviations> TY_S_HoursRealDeviations { get; set; }

    /// <summary>
    /// Sum type lookup. The application assigns its key (ValueGeneratedNever below), and both sum
    /// corrections and the wage/sum link table refer to it.
    /// </summary>
    public virtual DbSet<TY_S_SumTypes> TY_S_SumTypes { get; set; }

    /// <summary>online Abbildung von Antragsdokumenten (WUP Änderungsantrag)</summary>
    public virtual DbSet<TY_S_WageTypes> TY_S_WageTypes { get; set; }

    /// <summary>
    /// Link rows between wage types and sum types. Their composite key of wage type, sum type and
    /// RefersToAdditionalSum comes from the PrimaryKey attribute on the class.
    /// </summary>
    public virtual DbSet<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; set; }

    /// <summary>
    /// Week cycle lookup referenced from S_ZoneSchedules; the application assigns its keys.
    /// </summary>
    public virtual DbSet<TY_S_WeekCycles> TY_S_WeekCycles { get; set; }

    /// <summary>Beziehungstypen eines Benutzers zu einem Unternehmen</summary>
    public virtual DbSet<TY_U_ComanyRelationTypes> TY_U_ComanyRelationTypes { get; set; }

    /// <summary>Beziehungstypen eines Benutzers zu einem Mitarbeiter</summary>
    public virtual DbSet<TY_U_EmployeeRelationTypes> TY_U_EmployeeRelationTypes { get; set; }

    /// <summary>Beziehungstypen eines Benutzers zu einem Objekt</summary>
    public virtual DbSet<TY_U_ObjectRelationTypes> TY_U_ObjectRelationTypes { get; set; }

    /// <summary>Arten der Vorgesetztenbeziehung</summary>
    public virtual DbSet<TY_U_SupervisorTypes> TY_U_SupervisorTypes { get; set; }

    /// <summary>Berechtigungstypen von Benutzern im System</summary>
    public virtual DbSet<TY_U_UserAccessTypes> TY_U_UserAccessTypes { get; set; }

    /// <summary>Beziehungen von Benutzern zu Unternehmen</summary>
    public virtual DbSet<U_CompanyRelations> U_CompanyRelations { get; set; }

    /// <summary>Beziehung des Users zu Mitarbeitern für das Web</summary>
    public virtual DbSet<U_EmployeeRelations> U_EmployeeRelations { get; set; }

    /// <summary>Anmeldungsstempel am System des Users für das Web</summary>
    public virtual DbSet<U_Logins> U_Logins { get; set; }

    /// <summary>Beziehungen von Benutzern zu Objekten</summary>
    public virtual DbSet<U_ObjectRelations> U_ObjectRelations { get; set; }

    /// <summary>Beziehungen von Vorgesetten zu Unterstellen im System</summary>
    public virtual DbSet<U_SupervisorRelations> U_SupervisorRelations { get; set; }

    /// <summary>view</summary>
    public virtual DbSet<U_Tokens> U_Tokens { get; set; }

    /// <summary>Benutzer</summary>
    public virtual DbSet<U_Users> U_Users { get; set; }

    /// <summary>
    /// EF Core builds and caches the model once per context type, not per instance, so nothing here
    /// may depend on instance state such as _connectionString. Each Entity&lt;T&gt; block adds to
    /// what the attributes on the class already declare; where both set the same thing, the fluent
    /// call wins.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<BugView>(entity =>
        {
            // Keyed entity read from a view. Migrations create no table for it.
            entity.ToView("BugView");
        });

        // Address configuration. The three lookup links use ClientSetNull: when a lookup row is
        // deleted, EF Core sets the foreign key to null on the addresses it tracks and asks the
        // database for no cascade. If the key is non-nullable or the addresses are not loaded,
        // SaveChanges fails instead.
        modelBuilder.Entity<COM_Addresses>(entity =>
        {
            // Store default: while H_Created still holds default(DateTime), EF Core leaves it out
            // of the insert, the database fills it with sysdatetime(), and EF Core reads the value
            // back. A value the caller sets explicitly is sent as given.
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            // Store default true. EF Core sends IsActive only when it differs from the CLR
            // default, so for a non-nullable bool an insert with false is left to the database and
            // stored as true. The same rule applies to the other HasDefaultValue(true) calls
            // below.
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // HasConstraintName only names the foreign key constraint in the database for
            // migrations. It does not change how EF Core loads or saves the link.
            entity.HasOne(d => d.TY_COM_AddressType).WithMany(p => p.COM_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_COM_Addresses_TY_COM_AddressTypes");

            entity.HasOne(d => d.TY_COM_FederalState).WithMany(p => p.COM_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_COM_Addresses_TY_COM_FederalStates");

            entity.HasOne(d => d.TY_COM_Nation).WithMany(p => p.COM_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_COM_Addresses_TY_COM_Nations");
        });

        modelBuilder.Entity<C_Companies>(entity =>
        {
            // Declaring the trigger makes the SQL Server provider save without a bare OUTPUT
            // clause, because SQL Server rejects OUTPUT without INTO on a table that has triggers.
            // Without this line, saves to the table fail once the trigger exists.
            entity.ToTable(tb => tb.HasTrigger("H_C_Companies_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            // IsInternal also defaults to true in the database, with the same insert rule as
            // IsActive.
            entity.Property(e => e.IsInternal).HasDefaultValue(true);

            entity.HasOne(d => d.TY_COM_FederalState).WithMany(p => p.C_Companies).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Companies_TY_COM_FederalStates");
        });

        modelBuilder.Entity<C_Company_Addresses>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // Deleting an address or a company does not cascade to these link rows. Tracked links
            // get their key set to null; otherwise the database refuses the delete.
            entity.HasOne(d => d.COM_Address).WithMany(p => p.C_Company_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Company_Addresses_COM_Addresses");

            entity.HasOne(d => d.C_Company).WithMany(p => p.C_Company_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Company_Addresses_C_Companies");
        });

        modelBuilder.Entity<C_Object_Addresses>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // Object-address links follow the same ClientSetNull pattern as the company-address
            // links.
            entity.HasOne(d => d.COM_Address).WithMany(p => p.C_Object_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Object_Addresses_COM_Addresses");

            entity.HasOne(d => d.C_Object).WithMany(p => p.C_Object_Addresses).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Object_Addresses_C_Objects");
        });

        modelBuilder.Entity<C_Objects>(entity =>
        {
            // Audit trigger on objects, declared for the same reason as the company trigger.
            entity.ToTable(tb => tb.HasTrigger("H_C_Objects_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            // SummarizeWorkZonesForReport also defaults to true in the database.
            entity.Property(e => e.SummarizeWorkZonesForReport).HasDefaultValue(true);

            entity.HasOne(d => d.C_Company).WithMany(p => p.C_Objects).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Objects_C_Companies");

            // No OnDelete here, so EF Core chooses Cascade if the foreign key is required and
            // ClientSetNull if it is optional. The behavior therefore follows the key's
            // nullability.
            entity.HasOne(d => d.S_CraftType).WithMany(p => p.C_Objects)
                .HasConstraintName("FK_C_Objects_S_CraftTypes");

            entity.HasOne(d => d.TY_COM_FederalState).WithMany(p => p.C_Objects)
                .HasConstraintName("FK_C_Objects_TY_COM_FederalStates");

            entity.HasOne(d => d.TY_COM_WorkUnit).WithMany(p => p.C_Objects)
                .HasConstraintName("FK_C_Objects_TY_COM_WorkUnits");
        });

        modelBuilder.Entity<C_Objects_CraftTypes>(entity =>
        {
            // getdate() instead of sysdatetime(): the default has datetime precision rather than
            // datetime2. EF Core still reads the stored value back after the insert.
            entity.Property(e => e.H_Created).HasDefaultValueSql("(getdate())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // Deleting an object does not cascade to its craft type rows, while the craft type
            // link keeps EF Core's default behavior.
            entity.HasOne(d => d.C_Object).WithMany(p => p.C_Objects_CraftTypes).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Objects_CraftTypes_C_Objects");

            entity.HasOne(d => d.S_CraftType).WithMany(p => p.C_Objects_CraftTypes)
                .HasConstraintName("FK_C_Objects_CraftTypes_S_CraftTypes");
        });

        modelBuilder.Entity<C_Objects_SpecialHolidays>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.C_Object).WithMany(p => p.C_Objects_SpecialHolidays).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Objects_SpecialHolidays_C_Objects");

            entity.HasOne(d => d.TY_COM_SpecialHoliday).WithMany(p => p.C_Objects_SpecialHolidays).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_Objects_SpecialHolidays_TY_COM_SpecialHolidays");
        });

        modelBuilder.Entity<C_WorkZones>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_C_WorkZones_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            // Number gets the SQL default 1 whenever EF Core does not send it, which happens only
            // while Number holds its CLR default.
            entity.Property(e => e.Number).HasDefaultValueSql("((1))");

            entity.HasOne(d => d.C_Object).WithMany(p => p.C_WorkZones).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_C_WorkZones_C_Objects");

            entity.HasOne(d => d.TY_COM_WorkUnit).WithMany(p => p.C_WorkZones)
                .HasConstraintName("FK_C_WorkZones_TY_COM_WorkUnits");
        });

        modelBuilder.Entity<E_EmployeeFactors>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // The links from employee factors and files to E_Employees have no OnDelete, so their
            // delete behavior follows whether the employee key is required.
            entity.HasOne(d => d.E_Employee).WithMany(p => p.E_EmployeeFactors)
                .HasConstraintName("FK_E_EmployeeFactors_E_Employees");

            entity.HasOne(d => d.TY_E_FactorType).WithMany(p => p.E_EmployeeFactors).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeFactors_TY_E_FactorTypes");
        });

        modelBuilder.Entity<E_EmployeeFileContents>(entity =>
        {
            // The database never generates E_EmployeeFileId. The caller must set it before
            // SaveChanges, or the row is inserted with the CLR default.
            entity.Property(e => e.E_EmployeeFileId).ValueGeneratedNever();

            // One-to-one: each E_EmployeeFiles row has at most one content row, reached through
            // E_EmployeeFileContents. Deleting a file whose content still exists does not cascade.
            entity.HasOne(d => d.E_EmployeeFile).WithOne(p => p.E_EmployeeFileContents).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeFileContents_E_EmployeeFiles");
        });

        modelBuilder.Entity<E_EmployeeFiles>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            entity.HasOne(d => d.E_Employee).WithMany(p => p.E_EmployeeFiles)
                .HasConstraintName("FK_E_EmployeeFiles_E_Employees");

            entity.HasOne(d => d.TY_E_EmployeeFileType).WithMany(p => p.E_EmployeeFiles).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeFiles_TY_E_EmployeeFileTypes");
        });

        modelBuilder.Entity<E_EmployeeLeaveEntitlements>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            // IsExpired defaults to true in the database. If it is a non-nullable bool, a new
            // entitlement saved with false is stored as expired.
            entity.Property(e => e.IsExpired).HasDefaultValue(true);

            entity.HasOne(d => d.E_Employee).WithMany(p => p.E_EmployeeLeaveEntitlements).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeLeaveEntitlements_E_Employees");
        });

        modelBuilder.Entity<E_EmployeeLeaves>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // Leaves link to an entitlement, not directly to an employee.
            entity.HasOne(d => d.E_EmployeeLeaveEntitlement).WithMany(p => p.E_EmployeeLeaves).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeLeaves_E_EmployeeLeaveEntitlements");
        });

        modelBuilder.Entity<E_EmployeeMonthlyBills>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.E_Employee).WithMany(p => p.E_EmployeeMonthlyBills).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_E_EmployeeMonthlyBills_E_Employees");
        });

        modelBuilder.Entity<E_Employees>(entity =>
        {
            // Three triggers on the employees table. Declaring them keeps EF Core from using a
            // bare OUTPUT clause; their order here has no effect.
            entity.ToTable(tb =>
                {
                    tb.HasTrigger("EmployeeDataCascadeTrigger");
                    tb.HasTrigger("H_E_Employees_AuditTrigger");
                    tb.HasTrigger("ReportNewEmployees");
                });

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            entity.Property(e => e.IsApproved).HasDefaultValue(true);
            // If the tax type id holds its CLR default, the database sets it to 1. A
            // TY_S_EmployeeTaxTypes row with id 1 must exist for such inserts to pass the foreign
            // key.
            entity.Property(e => e.TY_S_EmployeeTaxTypeID).HasDefaultValue((short)1);

            entity.HasOne(d => d.C_Object).WithMany(p => p.E_Employees)
                .HasConstraintName("FK_E_Employees_C_Objects");

            entity.HasOne(d => d.TY_COM_WorkUnit).WithMany(p => p.E_Employees)
                .HasConstraintName("FK_E_Employees_TY_COM_WorkUnits");

            entity.HasOne(d => d.TY_S_EmployeeTaxType).WithMany(p => p.E_Employees)
                .HasConstraintName("FK_E_Employees_TY_S_EmployeeTaxTypes");
        });

        // A fixed-length string column is padded with spaces up to its length, so AuditType values
        // read back include that padding. Each audit type below repeats this setting.
        modelBuilder.Entity<H_C_Companies>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_C_Objects>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_C_WorkZones>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_E_Employees>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_SYS_BugReport>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_CraftTypes>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_DayAdditionDetails>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_DaySchedules>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_MonthSchedules>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_WeekDaySchedules>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_S_ZoneSchedules>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
        });

        modelBuilder.Entity<H_U_Users>(entity =>
        {
            entity.Property(e => e.AuditType).IsFixedLength();
            // Password and PasswordSalt are fixed-length here too. On U_Users they are byte arrays
            // capped at 20, which SQL Server pads with zero bytes.
            entity.Property(e => e.Password).IsFixedLength();
            entity.Property(e => e.PasswordSalt).IsFixedLength();
        });

        modelBuilder.Entity<MES_Messages>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // The sender link has no OnDelete, so its delete behavior follows whether the sender
            // key is required.
            entity.HasOne(d => d.U_UserID_SenderNavigation).WithMany(p => p.MES_Messages)
                .HasConstraintName("FK_MES_Messages_U_Users");
        });

        modelBuilder.Entity<MES_Recipients>(entity =>
        {
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // Two separate relationships from MES_Recipients to MES_Messages: the message a
            // recipient row belongs to, and the answer message. Each has its own navigation pair
            // and constraint, so EF Core keeps them apart.
            entity.HasOne(d => d.MES_Message).WithMany(p => p.MES_RecipientsMES_Message)
                .HasConstraintName("FK_MES_Recipients_MES_Messages");

            entity.HasOne(d => d.MES_MessageID_AnswerNavigation).WithMany(p => p.MES_RecipientsMES_MessageID_AnswerNavigation)
                .HasConstraintName("FK_MES_Recipients_MES_Messages1");

            entity.HasOne(d => d.TY_MES_MessageState).WithMany(p => p.MES_Recipients).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_MES_Recipients_TY_MES_MessageStates");

            // Deleting a user with recipient rows succeeds only if those rows are tracked and
            // their user key is nullable.
            entity.HasOne(d => d.U_User).WithMany(p => p.MES_Recipients).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_MES_Recipients_U_Users");
        });

        modelBuilder.Entity<SYS_BugComments>(entity =>
        {
            // CommentDate is filled by sysdatetime() while it holds its CLR default.
            entity.Property(e => e.CommentDate).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.SYS_BugReport).WithMany(p => p.SYS_BugComments).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_SYS_BugComments_SYS_BugReport");

            entity.HasOne(d => d.U_User).WithMany(p => p.SYS_BugComments)
                .HasConstraintName("FK_SYS_BugComments_U_Users");
        });

        modelBuilder.Entity<SYS_BugReport>(entity =>
        {
            entity.ToTable(tb =>
                {
                    // A mail trigger plus an audit trigger on bug reports. EF Core uses these
                    // declarations to decide how it saves.
                    tb.HasTrigger("BugReportMailTrigger");
                    tb.HasTrigger("H_SYS_BugReport_AuditTrigger");
                });

            // If the bug state id holds its CLR default, the database sets it to 1. The
            // application assigns keys on TY_SYS_BugStates, so a state row with id 1 must be
            // seeded.
            entity.Property(e => e.TY_SYS_BugStateID).HasDefaultValue((short)1);

            // The version, priority and user links have no OnDelete, so each follows EF Core's
            // default for its key's nullability. Only the state link below is ClientSetNull.
            entity.HasOne(d => d.SYS_VersionLog).WithMany(p => p.SYS_BugReport)
                .HasConstraintName("FK_SYS_BugReport_SYS_VersionLog");

            entity.HasOne(d => d.TY_SYS_BugPriority).WithMany(p => p.SYS_BugReport)
                .HasConstraintName("FK_SYS_BugReport_TY_SYS_BugPriorities");

            entity.HasOne(d => d.TY_SYS_BugState).WithMany(p => p.SYS_BugReport).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_SYS_BugReport_TY_SYS_BugStates");

            entity.HasOne(d => d.U_User).WithMany(p => p.SYS_BugReport)
                .HasConstraintName("FK_SYS_BugReport_U_Users");
        });

        modelBuilder.Entity<SYS_FeatureFlags>(entity =>
        {
            // FeatureID gets a new GUID from newid() in the database while it holds its CLR
            // default.
            entity.Property(e => e.FeatureID).HasDefaultValueSql("(newid())");
            // IsEnabled defaults to true, with the same bool insert rule as IsActive.
            entity.Property(e => e.IsEnabled).HasDefaultValue(true);
        });

        modelBuilder.Entity<SYS_Logs>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
        });

        modelBuilder.Entity<SYS_MailLogs>(entity =>
        {
            entity.Property(e => e.LogDate).HasDefaultValueSql("(sysdatetime())");
        });

        modelBuilder.Entity<SYS_Settings>(entity =>
        {
            // The database never generates SYS_SettingID. The caller chooses it, and two settings
            // saved with the same id fail.
            entity.Property(e => e.SYS_SettingID).ValueGeneratedNever();
        });

        modelBuilder.Entity<SYS_VersionLog>(entity =>
        {
            entity.Property(e => e.H_CreationDate).HasDefaultValueSql("(sysdatetime())");
        });

        modelBuilder.Entity<S_CraftTypes>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_S_CraftTypes_AuditTrigger"));

            // Like C_Objects_CraftTypes, craft types use getdate() for H_Created.
            entity.Property(e => e.H_Created).HasDefaultValueSql("(getdate())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
        });

        modelBuilder.Entity<S_DayAdditionDetails>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_S_DayAdditionDetails_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.S_CraftType).WithMany(p => p.S_DayAdditionDetails)
                .HasConstraintName("FK_S_DayAdditionDetails_S_CraftTypes");

            // Day addition details link to a day schedule with ClientSetNull, and to a zone
            // schedule and a craft type with the default behavior.
            entity.HasOne(d => d.S_DaySchedule).WithMany(p => p.S_DayAdditionDetails).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_DayAdditionDetails_S_DaySchedules");

            entity.HasOne(d => d.S_ZoneSchedule).WithMany(p => p.S_DayAdditionDetails)
                .HasConstraintName("FK_S_DayAdditionDetails_S_ZoneSchedules");
        });

        modelBuilder.Entity<S_DaySchedules>(entity =>
        {
            entity.ToTable(tb =>
                {
                    tb.HasTrigger("H_S_DaySchedules_AuditTrigger");
                    // A second trigger next to the audit trigger on day schedules, declared for
                    // the same saving reason.
                    tb.HasTrigger("S_DaySchedules_CascadeApproval");
                });

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.S_ZoneSchedule).WithMany(p => p.S_DaySchedules).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_DaySchedules_S_ZoneSchedules");

            entity.HasOne(d => d.TY_S_HoursRealDeviation).WithMany(p => p.S_DaySchedules)
                .HasConstraintName("FK_S_DaySchedules_TY_S_HoursRealDeviations");
        });

        modelBuilder.Entity<S_EmployeeFlatChargeLimits>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
        });

        modelBuilder.Entity<S_MonthSchedules>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_S_MonthSchedules_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            // WorkZoneCount defaults to 4. If it is a non-nullable int, a new schedule saved with
            // WorkZoneCount = 0 ends up with 4.
            entity.Property(e => e.WorkZoneCount).HasDefaultValue(4);

            entity.HasOne(d => d.C_Object).WithMany(p => p.S_MonthSchedules).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_MonthSchedules_C_Objects");
        });

        modelBuilder.Entity<S_WeekDaySchedules>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_S_WeekDaySchedules_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.S_CraftType).WithMany(p => p.S_WeekDaySchedules)
                .HasConstraintName("FK_S_WeekDaySchedules_S_CraftTypes");

            entity.HasOne(d => d.S_ZoneSchedule).WithMany(p => p.S_WeekDaySchedules).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_WeekDaySchedules_S_ZoneSchedules");
        });

        modelBuilder.Entity<S_ZoneScheduleBills>(entity =>
        {
            // The caller supplies S_ZoneScheduleID. With the WithOne below, each zone schedule has
            // at most one bills row.
            entity.Property(e => e.S_ZoneScheduleID).ValueGeneratedNever();
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.S_ZoneSchedule).WithOne(p => p.S_ZoneScheduleBills).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_ZoneScheduleBills_S_ZoneSchedules");
        });

        modelBuilder.Entity<S_ZoneScheduleSumCorrections>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // Sum corrections point to a zone schedule and a sum type, and both links use
            // ClientSetNull.
            entity.HasOne(d => d.S_ZoneSchedule).WithMany(p => p.S_ZoneScheduleSumCorrections).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_ZoneScheduleSumCorrections_S_ZoneSchedules");

            entity.HasOne(d => d.TY_S_SumType).WithMany(p => p.S_ZoneScheduleSumCorrections).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_ZoneScheduleSumCorrections_TY_S_SumTypes");
        });

        modelBuilder.Entity<S_ZoneSchedules>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_S_ZoneSchedules_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // Zone schedules depend on their work zone and month schedule with ClientSetNull. The
            // employee, tax type, export wage type and week cycle links use EF Core's default for
            // their key's nullability.
            entity.HasOne(d => d.C_WorkZone).WithMany(p => p.S_ZoneSchedules).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_ZoneSchedules_C_WorkZones");

            entity.HasOne(d => d.E_Employee).WithMany(p => p.S_ZoneSchedules)
                .HasConstraintName("FK_S_ZoneSchedules_E_Employees");

            entity.HasOne(d => d.S_MonthSchedule).WithMany(p => p.S_ZoneSchedules).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_S_ZoneSchedules_S_MonthSchedules");

            entity.HasOne(d => d.TY_S_EmployeeTaxType).WithMany(p => p.S_ZoneSchedules)
                .HasConstraintName("FK_S_ZoneSchedules_TY_S_EmployeeTaxTypes");

            entity.HasOne(d => d.TY_S_ExportSpecialWageType).WithMany(p => p.S_ZoneSchedules)
                .HasConstraintName("FK_S_ZoneSchedules_TY_S_ExportSpecialWageTypes");

            entity.HasOne(d => d.TY_S_WeekCycle).WithMany(p => p.S_ZoneSchedules)
                .HasConstraintName("FK_S_ZoneSchedules_TY_S_WeekCycles");
        });

        modelBuilder.Entity<TY_COM_AddressTypes>(entity =>
        {
            // The application sets TY_COM_AddressTypeID; it is not an identity column. An insert
            // with the key left at 0 stores 0, and a second such insert fails on the primary key.
            // Most lookup blocks below repeat this setting.
            entity.Property(e => e.TY_COM_AddressTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_COM_FederalStates>(entity =>
        {
            entity.Property(e => e.TY_COM_FederalStateID).ValueGeneratedNever();
            // ShortName, capped at 2 by StringLength, becomes a fixed two-character column.
            entity.Property(e => e.ShortName).IsFixedLength();

            entity.HasOne(d => d.TY_COM_Nation).WithMany(p => p.TY_COM_FederalStates).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_TY_COM_FederalStates_TY_COM_Nations");
        });

        modelBuilder.Entity<TY_COM_Nations>(entity =>
        {
            entity.Property(e => e.TY_COM_NationID).ValueGeneratedNever();
        });

        // Special holidays keep a key that the database generates (there is no ValueGeneratedNever
        // here), and DefaultGrantHoliday and IsActive default to true.
        modelBuilder.Entity<TY_COM_SpecialHolidays>(entity =>
        {
            entity.Property(e => e.DefaultGrantHoliday).HasDefaultValue(true);
            entity.Property(e => e.H_Created).HasDefaultValueSql("(getdate())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            // No OnDelete, and TY_COM_FederalStateID is nullable, so EF Core applies
            // ClientSetNull: deleting a state sets the key to null only on holidays it tracks.
            entity.HasOne(d => d.TY_COM_FederalState).WithMany(p => p.TY_COM_SpecialHolidays)
                .HasConstraintName("FK_TY_COM_SpecialHolidays_TY_COM_FederalStates");
        });

        modelBuilder.Entity<TY_COM_WorkUnits>(entity =>
        {
            entity.Property(e => e.TY_COM_WorkUnitID).ValueGeneratedNever();
            // Work unit Name is fixed-length at ten characters, so shorter values are read back
            // padded with spaces.
            entity.Property(e => e.Name).IsFixedLength();
        });

        modelBuilder.Entity<TY_E_EmployeeFileTypes>(entity =>
        {
            entity.Property(e => e.TY_E_EmployeeFileTypeID).ValueGeneratedNever();
            entity.Property(e => e.IsActive).HasDefaultValue(true);
        });

        modelBuilder.Entity<TY_E_FactorInputTypes>(entity =>
        {
            entity.Property(e => e.TY_E_FactorInputTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_E_FactorTypes>(entity =>
        {
            entity.Property(e => e.TY_E_FactorTypeID).ValueGeneratedNever();
            entity.Property(e => e.IsActive).HasDefaultValue(true);

            entity.HasOne(d => d.TY_E_FactorInputType).WithMany(p => p.TY_E_FactorTypes).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_TY_E_FactorTypes_TY_E_FactorInputTypes");
        });

        modelBuilder.Entity<TY_MES_MessageStates>(entity =>
        {
            entity.Property(e => e.TY_MES_MessageStateID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_SYS_BugPriorities>(entity =>
        {
            entity.Property(e => e.TY_SYS_BugPriorityID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_SYS_BugStates>(entity =>
        {
            entity.Property(e => e.TY_SYS_BugStateID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_S_EmployeeTaxTypes>(entity =>
        {
            entity.Property(e => e.TY_S_EmployeeTaxTypeID).ValueGeneratedNever();
            // TaxType is stored in a one-character fixed column.
            entity.Property(e => e.TaxType).IsFixedLength();
        });

        modelBuilder.Entity<TY_S_ExportSpecialWageTypes>(entity =>
        {
            entity.Property(e => e.TY_S_ExportSpecialWageTypeID).ValueGeneratedNever();
            entity.Property(e => e.IsActive).HasDefaultValue(true);
        });

        modelBuilder.Entity<TY_S_HoursRealDeviations>(entity =>
        {
            entity.Property(e => e.TY_S_HoursRealDeviationID).ValueGeneratedNever();

            // TY_S_WageTypeID is nullable, so this link is optional and EF Core applies
            // ClientSetNull.
            entity.HasOne(d => d.TY_S_WageType).WithMany(p => p.TY_S_HoursRealDeviations)
                .HasConstraintName("FK_TY_S_HoursRealDeviations_TY_S_WageTypes");
        });

        modelBuilder.Entity<TY_S_SumTypes>(entity =>
        {
            entity.Property(e => e.TY_S_SumTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_S_WageTypes>(entity =>
        {
            entity.Property(e => e.TY_S_WageTypeID).ValueGeneratedNever();
        });

        // No key configuration here: the composite key comes from the PrimaryKey attribute, and
        // both lookup links use ClientSetNull.
        modelBuilder.Entity<TY_S_WageTypes_SumTypes>(entity =>
        {
            entity.HasOne(d => d.TY_S_SumType).WithMany(p => p.TY_S_WageTypes_SumTypes).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_TY_S_WageTypes_SumTypes_TY_S_SumTypes");

            entity.HasOne(d => d.TY_S_WageType).WithMany(p => p.TY_S_WageTypes_SumTypes).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_TY_S_WageTypes_SumTypes_TY_S_WageTypes");
        });

        modelBuilder.Entity<TY_S_WeekCycles>(entity =>
        {
            entity.Property(e => e.TY_S_WeekCycleID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_U_ComanyRelationTypes>(entity =>
        {
            entity.Property(e => e.TY_U_CompanyRelationTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_U_EmployeeRelationTypes>(entity =>
        {
            entity.Property(e => e.TY_U_EmployeeRelationTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_U_ObjectRelationTypes>(entity =>
        {
            entity.Property(e => e.TY_U_ObjectRelationTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_U_SupervisorTypes>(entity =>
        {
            entity.Property(e => e.TY_U_SupervisorTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<TY_U_UserAccessTypes>(entity =>
        {
            entity.Property(e => e.TY_U_UserAccessTypeID).ValueGeneratedNever();
        });

        modelBuilder.Entity<U_CompanyRelations>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // User-company relations: all three links use ClientSetNull, but their keys are
            // non-nullable. Deleting a company, relation type or user that still has relation rows
            // therefore fails rather than setting those keys to null.
            entity.HasOne(d => d.C_Company).WithMany(p => p.U_CompanyRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_CompanyRelations_C_Companies");

            entity.HasOne(d => d.TY_U_CompanyRelationType).WithMany(p => p.U_CompanyRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_CompanyRelations_TY_U_ComanyRelationTypes");

            entity.HasOne(d => d.U_User).WithMany(p => p.U_CompanyRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_CompanyRelations_U_Users");
        });

        modelBuilder.Entity<U_EmployeeRelations>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // User-employee relations follow the same pattern.
            entity.HasOne(d => d.E_Employee).WithMany(p => p.U_EmployeeRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_EmployeeRelations_E_Employees");

            entity.HasOne(d => d.TY_U_EmployeeRelationType).WithMany(p => p.U_EmployeeRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_EmployeeRelations_TY_U_EmployeeRelationTypes");

            entity.HasOne(d => d.U_User).WithMany(p => p.U_EmployeeRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_EmployeeRelations_U_Users");
        });

        modelBuilder.Entity<U_Logins>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // U_UserID on logins is a non-nullable int, so deleting a user who has login rows
            // fails.
            entity.HasOne(d => d.U_User).WithMany(p => p.U_Logins).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_Logins_U_Users");
        });

        modelBuilder.Entity<U_ObjectRelations>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            entity.HasOne(d => d.C_Object).WithMany(p => p.U_ObjectRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_ObjectRelations_C_Objects");

            entity.HasOne(d => d.TY_U_ObjectRelationType).WithMany(p => p.U_ObjectRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_ObjectRelations_TY_U_ObjectRelationTypes");

            entity.HasOne(d => d.U_User).WithMany(p => p.U_ObjectRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_ObjectRelations_U_Users");
        });

        modelBuilder.Entity<U_SupervisorRelations>(entity =>
        {
            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");

            // Two relationships from U_SupervisorRelations to U_Users, through Child_User and
            // Parent_User. Each pairs with its own collection on U_Users, so EF Core keeps them
            // apart.
            entity.HasOne(d => d.Child_User).WithMany(p => p.U_SupervisorRelationsChild_User).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_SupervisorRelations_U_Users1");

            entity.HasOne(d => d.Parent_User).WithMany(p => p.U_SupervisorRelationsParent_User).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_SupervisorRelations_U_Users");

            entity.HasOne(d => d.TY_U_SupervisorType).WithMany(p => p.U_SupervisorRelations).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_SupervisorRelations_TY_U_SupervisorTypes");
        });

        modelBuilder.Entity<U_Tokens>(entity =>
        {
            // Read from the U_Tokens view. The class is keyless, so EF Core never tracks these
            // rows and SaveChanges cannot insert or update them.
            entity.ToView("U_Tokens");

            entity.Property(e => e.U_UserID).ValueGeneratedOnAdd();
        });

        modelBuilder.Entity<U_Users>(entity =>
        {
            entity.ToTable(tb => tb.HasTrigger("H_U_Users_AuditTrigger"));

            entity.Property(e => e.H_Created).HasDefaultValueSql("(sysdatetime())");
            entity.Property(e => e.IsActive).HasDefaultValue(true);
            // MaxLength(20) plus IsFixedLength makes these binary(20) columns. A shorter array is
            // padded with zero bytes, so compare stored values at their full length.
            entity.Property(e => e.Password).IsFixedLength();
            entity.Property(e => e.PasswordSalt).IsFixedLength();

            // The company link is optional (C_CompanyID is int?) and has no OnDelete, so EF Core
            // applies ClientSetNull: deleting a company sets the key to null only on users it
            // tracks.
            entity.HasOne(d => d.C_Company).WithMany(p => p.U_Users)
                .HasConstraintName("FK_U_Users_C_Companies");

            // The access type is required, so ClientSetNull on its non-nullable short key makes
            // deleting an access type in use fail.
            entity.HasOne(d => d.TY_U_UserAccessType).WithMany(p => p.U_Users).OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_U_Users_TY_U_UserAccessTypes");
        });
    }
    
    /// <summary>
    /// This constructor calls the parameterless base constructor, so all configuration comes from
    /// OnConfiguring, which uses the stored string.
    /// </summary>
    public TimeScheduleEntities(String connectionString)
    {
        _connectionString = connectionString;
    }

    /// <summary>
    /// Runs when an instance is first used. It configures SQL Server only if nothing else did and a
    /// connection string was given. If neither holds, EF Core throws on first use because no
    /// provider is set.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // IsConfigured is true once the options constructor has supplied a provider, and skipping
        // then keeps the injected settings from being overridden.
        if (!optionsBuilder.IsConfigured)
        {
            // A null or empty string falls through and leaves the context without a provider.
            if (!string.IsNullOrEmpty(_connectionString))
            {
                optionsBuilder.UseSqlServer(_connectionString, opt =>
                {
                    // Tells the provider to emit SQL valid at database compatibility level 120, so
                    // it avoids translations it reserves for higher levels.
                    opt.UseCompatibilityLevel(120);
                });
            }
        }
    }
}
