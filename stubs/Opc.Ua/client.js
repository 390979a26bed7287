// Stands in for the protocol layer of the OPC UA .NET client stack: one session through node-opcua.
// The Opc.Ua stand-in starts it and sends one JSON request a line on the standard input. Answers and
// events go to the standard output as "@@" and a JSON line, apart from what node-opcua prints itself.
const readline = require("readline");
const opcua = require("node-opcua");

const netTypes = {
    Boolean: "Boolean", SByte: "SByte", Byte: "Byte", Int16: "Int16", UInt16: "UInt16", Int32: "Int32", UInt32: "UInt32",
    Int64: "Int64", UInt64: "UInt64", Float: "Single", Double: "Double", String: "String", DateTime: "DateTime"
};
let client, session;

const send = (answer) => process.stdout.write("@@" + JSON.stringify(answer) + "\n");
const lost = () => send({ event: "lost" });
// The .NET text form: no namespace prefix in namespace 0.
const text = (nodeId) => nodeId.toString().replace(/^ns=0;/, "");
const transaction = (request) => new Promise((resolve, reject) =>
    session.performMessageTransaction(request, (err, response) => (err ? reject(err) : resolve(response))));

function element(name, x) {
    if (name === "Int64" || name === "UInt64") return ((BigInt(x[0]) << 32n) | BigInt(x[1] >>> 0)).toString();
    if (name === "DateTime") return x.toISOString();
    return netTypes[name] ? x : String(x);
}

function value(dataValue) {
    const variant = dataValue.value;
    if (variant.value === null || variant.value === undefined) return { type: null, value: null };
    const name = opcua.DataType[variant.dataType];
    const array = variant.arrayType !== opcua.VariantArrayType.Scalar;
    return {
        type: netTypes[name] || "String",
        array,
        value: array ? Array.from(variant.value, (x) => element(name, x)) : element(name, variant.value)
    };
}

function references(result) {
    if (result.statusCode.isNotGood()) throw new Error(result.statusCode.toString());
    return {
        continuation: result.continuationPoint ? result.continuationPoint.toString("base64") : null,
        references: (result.references || []).map((x) => ({ node: text(x.nodeId), name: x.browseName.name, nodeClass: x.nodeClass }))
    };
}

const requests = {
    async connect(r) {
        client = opcua.OPCUAClient.create({
            applicationName: r.application,
            clientName: r.name,
            requestedSessionTimeout: r.timeout,
            securityMode: r.mode,
            securityPolicy: r.policy,
            endpointMustExist: false,
            keepSessionAlive: true,
            connectionStrategy: { maxRetry: 0 }
        });
        client.on("connection_lost", lost);
        await client.connect(r.url);
        const certificate = [].concat(client.serverCertificate || [])[0];
        return { certificate: certificate ? certificate.toString("base64") : null };
    },
    async session(r) {
        session = await client.createSession(r.user
            ? { type: opcua.UserTokenType.UserName, userName: r.user, password: r.password }
            : { type: opcua.UserTokenType.Anonymous });
        session.on("keepalive_failure", lost);
        return {};
    },
    async browse(r) {
        const response = await transaction(new opcua.BrowseRequest({
            requestedMaxReferencesPerNode: r.max,
            nodesToBrowse: [{
                nodeId: r.node, browseDirection: r.direction, referenceTypeId: r.type,
                includeSubtypes: r.subtypes, nodeClassMask: r.mask, resultMask: 63
            }]
        }));
        return references(response.results[0]);
    },
    async browseNext(r) {
        const response = await transaction(new opcua.BrowseNextRequest({
            releaseContinuationPoints: r.release,
            continuationPoints: [Buffer.from(r.continuation, "base64")]
        }));
        return references(response.results[0]);
    },
    async read(r) {
        const response = await transaction(new opcua.ReadRequest({
            maxAge: r.maxAge,
            timestampsToReturn: r.timestamps,
            nodesToRead: r.nodes.map((n) => ({ nodeId: n.node, attributeId: n.attribute }))
        }));
        return { values: response.results.map(value) };
    },
    async close() {
        if (session) await session.close();
        await client.disconnect();
        return {};
    }
};

const input = readline.createInterface({ input: process.stdin });
let queue = Promise.resolve();
input.on("line", (line) => {
    const request = JSON.parse(line);
    queue = queue
        .then(() => requests[request.op](request))
        .then(send, (err) => send({ error: err.message }))
        .then(() => request.op === "close" && process.exit(0));
});
input.on("close", () => queue.then(() => process.exit(0)));
