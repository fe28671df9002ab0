/*
 * Replacement for the native half of System.Data.SQLite (SQLite.Interop.dll), whose package ships
 * it for Windows only. On Linux it is built with gcc against the system's libsqlite3 and defines
 * the *_interop entry points that the managed assembly imports and that the plug-in's operations
 * reach; each hands on to libsqlite3. The plain sqlite3_* imports are found in libsqlite3 itself,
 * which this library links.
 */
#include <string.h>
#include <sqlite3.h>

/* Hands back a string with its length in bytes, as the managed side reads it. */
static const void *with_len(const char *p, int *len)
{
    *len = p ? (int)strlen(p) : 0;
    return p;
}

static const void *with_len16(const unsigned short *p, int *len)
{
    int n = 0;
    if (p)
        while (p[n])
            n++;
    *len = n * 2;
    return p;
}

int sqlite3_open_interop(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    (void)extFuncs;
    return sqlite3_open_v2(filename, db, flags, vfs);
}

int sqlite3_close_interop(sqlite3 *db)
{
    return sqlite3_close_v2(db);
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt,
                            const char **remain, int *nRemain)
{
    int rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, remain);
    *nRemain = *remain ? nBytes - (int)(*remain - sql) : 0;
    return rc;
}

int sqlite3_finalize_interop(sqlite3_stmt *stmt)
{
    return sqlite3_finalize(stmt);
}

int sqlite3_reset_interop(sqlite3_stmt *stmt)
{
    return sqlite3_reset(stmt);
}

int sqlite3_changes_interop(sqlite3 *db)
{
    return sqlite3_changes(db);
}

const void *sqlite3_errmsg_interop(sqlite3 *db, int *len) { return with_len(sqlite3_errmsg(db), len); }

const void *sqlite3_column_name_interop(sqlite3_stmt *stmt, int i, int *len) { return with_len(sqlite3_column_name(stmt, i), len); }

const void *sqlite3_column_name16_interop(sqlite3_stmt *stmt, int i, int *len) { return with_len16(sqlite3_column_name16(stmt, i), len); }

const void *sqlite3_column_decltype_interop(sqlite3_stmt *stmt, int i, int *len) { return with_len(sqlite3_column_decltype(stmt, i), len); }

const void *sqlite3_column_decltype16_interop(sqlite3_stmt *stmt, int i, int *len) { return with_len16(sqlite3_column_decltype16(stmt, i), len); }

const void *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len)
{
    const void *p = sqlite3_column_text(stmt, i);
    *len = sqlite3_column_bytes(stmt, i);
    return p;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *stmt, int i, int *len)
{
    const void *p = sqlite3_column_text16(stmt, i);
    *len = sqlite3_column_bytes16(stmt, i);
    return p;
}

const void *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int i, int *len) { return with_len(sqlite3_bind_parameter_name(stmt, i), len); }

const void *sqlite3_value_text_interop(sqlite3_value *value, int *len)
{
    const void *p = sqlite3_value_text(value);
    *len = sqlite3_value_bytes(value);
    return p;
}

const char *interop_libversion(void) { return sqlite3_libversion(); }

const char *interop_sourceid(void) { return sqlite3_sourceid(); }

int interop_compileoption_used(const char *name) { return sqlite3_compileoption_used(name); }

const char *interop_compileoption_get(int n) { return sqlite3_compileoption_get(n); }

int sqlite3_malloc_size_interop(void *p)
{
    return (int)sqlite3_msize(p);
}

int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs, int nType, void *user,
                                    void (*func)(sqlite3_context *, int, sqlite3_value **),
                                    void (*step)(sqlite3_context *, int, sqlite3_value **),
                                    void (*final)(sqlite3_context *), int needCollSeq)
{
    (void)needCollSeq;
    return sqlite3_create_function(db, name, nArgs, nType, user, func, step, final);
}
